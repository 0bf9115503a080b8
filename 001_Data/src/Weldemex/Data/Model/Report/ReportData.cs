/*
 * Row of the ReportData table holding the report layout bytes that Report.Document loads as XML.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.BI.Data.Model
{
    [Table("ReportData")]
    public class ReportData
    {
        public int Id { get; set; }
        public byte[] Data { get; set; }
        public int ReportId { get; set; }
        public virtual Report Report { get; set; }
    }
}
