// Stand-in for DevExpress WPF Printing and exports v20.2 (not served here): types and members the project uses; they do nothing.
using System.Drawing.Printing;
using System.Windows;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Printing
{
    public interface IPrintableControl { }
    public enum TargetType { None, Text, Image, PageNumber }

    public static class ExportSettings
    {
        public static readonly DependencyProperty TargetTypeProperty = DependencyProperty.RegisterAttached("TargetType", typeof(TargetType), typeof(ExportSettings));
    }

    public static class PageNumberExportSettings
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.RegisterAttached("Kind", typeof(PageNumberKind), typeof(PageNumberExportSettings));
        public static readonly DependencyProperty FormatProperty = DependencyProperty.RegisterAttached("Format", typeof(string), typeof(PageNumberExportSettings));
    }

    public static class PrintHelper
    {
        public static void ShowPrintPreview(Window owner, DevExpress.XtraReports.UI.XtraReport report) { }
        /// <summary>
        /// These exports write no file; the real PrintHelper exports the control's printed document
        /// to the path.
        /// </summary>
        public static void ExportToXls(IPrintableControl control, string path) { }
        public static void ExportToXlsx(IPrintableControl control, string path, XlsxExportOptions options) { }
        public static void ExportToPdf(IPrintableControl control, string path) { }
        public static void ExportToCsv(IPrintableControl control, string path) { }
        public static void ExportToHtml(IPrintableControl control, string path) { }
        public static void ExportToImage(IPrintableControl control, string path, ImageExportOptions options = null) { }
    }

    public class PrintableLink : LinkBase
    {
        public PrintingSystemBase PrintingSystem { get; } = new PrintingSystemBase();
        /// <summary>
        /// Returns a new Window that is never shown, where the real link opens a print preview.
        /// </summary>
        public Window ShowCustomPrintPreview(Window owner, string title) => new Window();
        public void Print() { }
        public void ExportToPdf(string path) { }
        public void ExportToImage(string path, ImageExportOptions options = null) { }
    }

    public class LegacyPrintableComponentLink : PrintableLink
    {
        public LegacyPrintableComponentLink(object component) { }
    }

    public class PrintableControlLink : PrintableLink
    {
        public PrintableControlLink(IPrintableControl control) { }
        public bool Landscape { get; set; }
        public PaperKind PaperKind { get; set; }
        public Margins Margins { get; set; }
        public object TopMarginData { get; set; }
        public object BottomMarginData { get; set; }
        public DataTemplate TopMarginTemplate { get; set; }
        public DataTemplate BottomMarginTemplate { get; set; }
        public void CreateDocument(bool buildPagesInBackground) { }
    }
}

namespace DevExpress.Xpf.Grid.Printing { internal static class NamespaceAnchor { } }
namespace DevExpress.Xpf.PivotGrid.Internal { internal static class NamespaceAnchor { } }
namespace DevExpress.Xpf.PivotGrid.OLAP.Native { internal static class NamespaceAnchor { } }
namespace DevExpress.Xpf.PivotGrid.Printing { public enum PrintLayoutMode { Auto, MultiplePagesLayout } }
