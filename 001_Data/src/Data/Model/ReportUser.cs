/*
 * Join entity that links a Report to a user identified by a string UserId, with an Edit flag for
 * each link and a virtual Report navigation.
 */
using DevExpress.Xpo;
using DevExpress.Xpf.DataAccess.EFExtensionsCore.Utils;
using DevExpress.Mvvm;
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.BI.Data.Model
{
    public class ReportUser
    {
        public int ReportId { get; set; }
        public virtual Report Report { get; set; }
        public bool Edit { get; set; }
        // identity string
        public string UserId { get; set; }
    }
}
