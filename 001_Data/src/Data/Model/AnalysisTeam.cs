/*
 * Join entity mapped to the AnalysisTeam table that links an Analysis to a team and carries an
 * Edit flag for each link; the team is stored only as TeamId.
 */
using DevExpress.Xpo;
using DevExpress.Xpf.DataAccess.EFExtensionsCore.Utils;
using DevExpress.Mvvm;
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.BI.Data.Model
{
    [Table("AnalysisTeam")]
    public class AnalysisTeam
    {
        public int AnalysisId { get; set; }
        public virtual Analysis Analysis { get; set; }
        public bool Edit { get; set; }

        public int TeamId { get; set; }
    }
}
