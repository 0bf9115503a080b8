/*
 * Plain class that pairs a dashboard's string identifier with its display name and carries no
 * mapping attributes.
 */
using DevExpress.Xpo;
using DevExpress.Xpf.DataAccess.EFExtensionsCore.Utils;
using DevExpress.Mvvm;
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.BI.Data.Model {
    public class Dashboard {
        
        public string DashboardId { get; set; }
        public string Name { get; set; }

    }
}
