// Stand-in for DevExpress WPF PivotGrid v20.2 (not served here): types and members the project uses; they do nothing.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.XtraPivotGrid;

namespace DevExpress.Xpf.PivotGrid
{
    public enum FieldArea { RowArea, ColumnArea }
    public enum FieldSummaryDisplayType { }
    public enum FieldUnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }

    public class PivotGridControl : Control
    {
        public ObservableCollection<PivotGridField> Fields { get; } = new ObservableCollection<PivotGridField>();
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public DevExpress.Xpf.PivotGrid.Printing.PrintLayoutMode PrintLayoutMode { get; set; }
        public void ExportToXls(string path) { }
        public void ExportToXlsx(string path, DevExpress.XtraPrinting.XlsxExportOptions options) { }
        public void ExportToPdf(string path) { }
        public void ExportToCsv(string path) { }
        public void ExportToHtml(string path) { }
        public void ExportToImage(string path) { }
    }

    public class PivotGridField : DependencyObject
    {
        PivotGridFieldBase field;
        public string FieldName { get; set; }
        public bool Visible { get; set; }
        public FieldArea Area { get; set; }

        // The pivot core's field behind this one.
        public static implicit operator PivotGridFieldBase(PivotGridField field) => field == null ? null : field.field ??= new PivotGridFieldBase();
    }
}
