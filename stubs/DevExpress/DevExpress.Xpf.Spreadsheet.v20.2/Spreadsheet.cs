// Stand-in for DevExpress WPF Spreadsheet v20.2 (not served here): types and members the project uses; they do nothing.
using System.Windows.Controls;
using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet.Export;

namespace DevExpress.Xpf.Spreadsheet
{
    public class CsvExportOptions { public char ValueSeparator { get; set; } }
    public class ExportOptions { public CsvExportOptions Csv { get; } = new CsvExportOptions(); }
    public class SpreadsheetOptions { public ExportOptions Export { get; } = new ExportOptions(); }

    public class SpreadsheetControl : Control
    {
        public IWorkbook Document { get; set; }
        public SpreadsheetOptions Options { get; } = new SpreadsheetOptions();
        public void SaveDocument(string fileName, DocumentFormat format) { }
        public void ExportToHtml(string fileName, HtmlDocumentExporterOptions options) { }
    }
}
