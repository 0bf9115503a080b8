/*
 * Row holding a spreadsheet's raw bytes, tied to its owner through SpreadsheetId and the
 * Spreadsheet navigation property.
 */
using System.ComponentModel.DataAnnotations.Schema;
using DevExpress.Spreadsheet;
namespace Weldemex.BI.Data.Model
{
    public class SpreadsheetFile
    {
        public int Id { get; set; }
        public byte[] Data { get; set; }
        public int SpreadsheetId { get; set; }
        public virtual Spreadsheet Spreadsheet { get; set; }
    }

}
