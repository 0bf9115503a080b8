/*
 * Join entity that links a DataSource to a team; the team is held only by its TeamId, and there is
 * no Edit flag.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.DataAccess.EFExtensionsCore.Utils;
using DevExpress.Xpo;
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.BI.Data.Model {
    public class DataSourceTeam {
        public int TeamId { get; set; }

        public int DataSourceId { get; set; }

        public DataSource DataSource { get; set; }
    }
}
