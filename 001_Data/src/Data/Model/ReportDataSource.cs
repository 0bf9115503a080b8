/*
 * Join entity built on SmEntity that links a Report to a DataSource, holding both foreign key ids
 * and both navigation properties.
 */
using DevExpress.Xpo;
using DevExpress.Xpf.DataAccess.EFExtensionsCore.Utils;
using DevExpress.Mvvm;
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.BI.Data.Model {
    public class ReportDataSource : SmEntity {
        public int DataSourceId { get; set; }
        public DataSource DataSource { get; set; }
        public int ReportId { get; set; }
        public Report Report { get; set; }
    }
}
