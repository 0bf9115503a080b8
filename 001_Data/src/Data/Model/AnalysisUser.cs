/*
 * Join entity mapped to the AnalysisUser table that links an Analysis to a user, whose id is a
 * string, and carries an Edit flag for each link.
 */
using DevExpress.Xpo;
using DevExpress.Xpf.DataAccess.EFExtensionsCore.Utils;
using DevExpress.Mvvm;
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.BI.Data.Model
{
    [Table("AnalysisUser")]
    public class AnalysisUser
    {
        public int AnalysisId { get; set; }
        public virtual Analysis Analysis { get; set; }
        public bool Edit { get; set; }
        // identity string
        public string UserId { get; set; }
    }
}
