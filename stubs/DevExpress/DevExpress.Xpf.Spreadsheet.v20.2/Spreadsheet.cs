// Stand-in for DevExpress WPF Spreadsheet v20.2 (not served here): types and members the project uses; they do nothing.
using System;
using System.IO;
using System.Windows.Controls;
using DevExpress.Spreadsheet;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Spreadsheet.Menu;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Export;

namespace DevExpress.Xpf.Spreadsheet
{
    public class CsvExportOptions { public char ValueSeparator { get; set; } }
    public class ExportOptions { public CsvExportOptions Csv { get; } = new CsvExportOptions(); }
    public class SpreadsheetOptions { public ExportOptions Export { get; } = new ExportOptions(); }

    public enum SpreadsheetMenuType { Cell, Row, Chart, Picture, Drawing, Paste, PivotTable, PivotTableOptions }

    // The commands the ribbon's items bind to by name.
    public class SpreadsheetUICommand { }

    public class SpreadsheetControl : Control
    {
        public IWorkbook Document { get; set; }
        public SpreadsheetOptions Options { get; } = new SpreadsheetOptions();
        /// <summary>
        /// Both save methods and ExportToHtml write nothing in this stub. DevExpress' control
        /// writes the document to the given file or stream in the given format.
        /// </summary>
        public void SaveDocument(string fileName, DocumentFormat format) { }
        public void ExportToHtml(string fileName, HtmlDocumentExporterOptions options) { }
        public object DocumentSource { get; set; }
        public bool ShowFormulaBar { get; set; }
        public bool Modified { get; set; }
        /// <summary>
        /// ActiveWorksheet and ActiveCell have no setter and so stay null in this stub. DevExpress'
        /// control returns the sheet and the cell in focus.
        /// </summary>
        public Worksheet ActiveWorksheet { get; }
        public Cell ActiveCell { get; }
        public CellRange SelectedCell { get; set; }
        public CellRange Selection { get; set; }
        public BarManager BarManager { get; set; }
        public RibbonControl Ribbon { get; set; }
        /// <summary>
        /// None of these events is ever raised in this stub, so handlers attached to them never
        /// run.
        /// </summary>
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event EventHandler ModifiedChanged, SelectionChanged;
        public void AddService(Type serviceType, object service) { }
        public void SaveDocument(Stream stream, DocumentFormat format) { }
        public void SaveDocumentAs() { }
        /// <summary>
        /// Gives a new, empty command whatever the id. DevExpress creates the command that the id
        /// names.
        /// </summary>
        public SpreadsheetCommand CreateCommand(SpreadsheetCommandId id) => new SpreadsheetCommand();
    }
}

namespace DevExpress.Xpf.Spreadsheet.Menu
{
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public SpreadsheetMenuType MenuType { get; set; }
        public PopupMenu Menu { get; set; }
    }
}

namespace DevExpress.Xpf.Spreadsheet.UI
{
    public class CellStyleGalleryBarItem : RibbonGalleryBarItem { }
    public class ChartLayoutGalleryBarItem : RibbonGalleryBarItem { }
    public class ChartStyleGalleryBarItem : RibbonGalleryBarItem { }
    public class TableStyleGalleryBarItem : RibbonGalleryBarItem { }
    public class FormatAsTableBarItem : RibbonGalleryBarItem { }
    public class PaperKindBarListItem : BarListItem { }
    public class ChangeBorderLineStyleBarSubItem : BarSubItem { }
    public class InsertDefinedNamesBarSubItem : BarSubItem { }
    public class InsertFinancialFunctionsBarSubItem : BarSubItem { }
    public class InsertLogicalFunctionsBarSubItem : BarSubItem { }
    public class InsertTextFunctionsBarSubItem : BarSubItem { }
    public class InsertDateAndTimeFunctionsBarSubItem : BarSubItem { }
    public class InsertLookupAndReferenceFunctionsBarSubItem : BarSubItem { }
    public class InsertMathAndTrigonometryFunctionsBarSubItem : BarSubItem { }
    public class InsertStatisticalFunctionsBarSubItem : BarSubItem { }
    public class InsertEngineeringFunctionsBarSubItem : BarSubItem { }
    public class InsertInformationFunctionsBarSubItem : BarSubItem { }
    public class InsertCompatibilityFunctionsBarSubItem : BarSubItem { }
    public class InsertWebFunctionsBarSubItem : BarSubItem { }
}

namespace DevExpress.XtraSpreadsheet.Services.Implementation
{
    public class WpfSparklineImageService : DevExpress.XtraSpreadsheet.Services.ISparklineImageService { }
}
