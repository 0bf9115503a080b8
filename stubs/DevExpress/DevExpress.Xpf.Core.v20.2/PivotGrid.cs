// Stand-in for DevExpress WPF PivotGrid v20.2 (not served here): types and members the project uses; they do nothing.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Printing;
using DevExpress.XtraPivotGrid;

namespace DevExpress.Xpf.PivotGrid
{
    public enum FieldArea { RowArea, ColumnArea, FilterArea, DataArea }
    public enum FieldSummaryDisplayType { Default, PercentOfColumn, PercentOfRow, PercentOfColumnGrandTotal, PercentOfRowGrandTotal, PercentOfGrandTotal }
    public enum FieldUnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }

    public class PivotGridControl : Control, IPrintableControl
    {
        public PivotGridFieldCollection Fields { get; } = new PivotGridFieldCollection();
        public static readonly DependencyProperty ShowFilterHeadersProperty = DependencyProperty.Register("ShowFilterHeaders", typeof(bool), typeof(PivotGridControl));
        public static readonly DependencyProperty AllowHideFieldsProperty = DependencyProperty.Register("AllowHideFields", typeof(AllowHideFieldsType), typeof(PivotGridControl));
        public bool ShowFilterHeaders { get => (bool)GetValue(ShowFilterHeadersProperty); set => SetValue(ShowFilterHeadersProperty, value); }
        public AllowHideFieldsType AllowHideFields { get => (AllowHideFieldsType)GetValue(AllowHideFieldsProperty); set => SetValue(AllowHideFieldsProperty, value); }
        public Collection<object> CellMenuCustomizations { get; } = new Collection<object>();
        public object DataSource { get; set; }
        public object ChartDataSource { get; set; }
        public CriteriaOperator FilterCriteria { get; set; }
        public double FieldListSplitterX { get; set; }
        public bool IsFieldListVisible { get; set; }
        public FieldListLayout FieldListLayout { get; set; }
        // read by reflection, as DevExpress' own internal field list
        internal DefaultFieldList ActualFieldList { get; set; }
        public PivotCellBaseEventArgs SelectedCellInfo { get; set; }
        public PivotGridMultiSelection MultiSelection { get; } = new PivotGridMultiSelection();
        public int BestFitMaxRowCount { get; set; }
        public bool ShowRowTotals { get; set; } = true;
        public bool ShowRowGrandTotals { get; set; } = true;
        public bool ShowColumnTotals { get; set; } = true;
        public bool ShowColumnGrandTotals { get; set; } = true;
        public FieldRowTotalsLocation RowTotalsLocation { get; set; }
        public FieldColumnTotalsLocation ColumnTotalsLocation { get; set; }
        public DataFieldArea DataFieldArea { get; set; }
        public int DataFieldAreaIndex { get; set; }
        public bool PrintDataHeaders { get; set; }
        public bool PrintColumnHeaders { get; set; }
        public event EventHandler<PivotFieldAreaChangingEventArgs> FieldAreaChanging;
        public event EventHandler<PivotFieldEventArgs> FieldAreaChanged, FieldVisibleChanged;
        public event EventHandler<PivotFieldPropertyChangedEventArgs> FieldPropertyChanged;
        public event RoutedEventHandler FilterCriteriaChanged, CellSelectionChanged, ShownFieldList;
        public event EventHandler<PopupMenuShowingEventArgs> PopupMenuShowing;
        public event EventHandler<PivotCellDisplayTextEventArgs> CustomCellDisplayText;
        public event EventHandler<PivotCellValueEventArgs> CustomCellValue;
        public event EventHandler<PivotCustomSummaryEventArgs> CustomSummary;
        public event EventHandler<PivotCellEventArgs> CellClick;
        public event EventHandler<PivotFieldDisplayTextEventArgs> FieldValueDisplayText;
        public void ShowFieldList() { }
        public void ShowFilterEditor() { }
        public void BestFit(bool rows, bool columns) { }
        public void RefreshData() { }
        public void ClearMRUFilter() { }
        /// <summary>
        /// Always null here, where the real control returns the value of the cell at that column
        /// and row.
        /// </summary>
        public object GetCellValue(int columnIndex, int rowIndex) => null;
        /// <summary>
        /// Gives a new, empty argument object for any index instead of the real cell's details.
        /// </summary>
        public PivotCellBaseEventArgs GetCellInfo(int columnIndex, int rowIndex) => new PivotCellBaseEventArgs();
        public PivotGridField[] GetFieldsByArea(FieldArea area) => Fields.Where(x => x.Area == area).ToArray();
        /// <summary>
        /// Writes nothing to the stream, while the real control saves its layout. A later
        /// RestoreLayoutFromStream here also changes nothing.
        /// </summary>
        public void SaveLayoutToStream(Stream stream) { }
        public void RestoreLayoutFromStream(Stream stream) { }
        public void SaveCollapsedStateToStream(Stream stream) { }
        public void RestoreCollapsedStateFromStream(Stream stream) { }
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public DevExpress.Xpf.PivotGrid.Printing.PrintLayoutMode PrintLayoutMode { get; set; }
        /// <summary>
        /// None of these exports creates a file, unlike the real control, and unlike the XtraReport
        /// stub, whose exports write bytes.
        /// </summary>
        public void ExportToXls(string path) { }
        public void ExportToXlsx(string path, DevExpress.XtraPrinting.XlsxExportOptions options) { }
        public void ExportToPdf(string path) { }
        public void ExportToCsv(string path) { }
        public void ExportToHtml(string path) { }
        public void ExportToImage(string path, DevExpress.XtraPrinting.ImageExportOptions options = null) { }
    }

    public class PivotGridField : DependencyObject
    {
        PivotGridFieldBase field;
        public string FieldName { get; set; }
        public bool Visible { get; set; }
        public FieldArea Area { get; set; }
        public string Name { get; set; } = "";
        public string Caption { get; set; } = "";
        public string DisplayFolder { get; set; }
        public object Tag { get; set; }
        /// <summary>
        /// Has no setter here, so it is always null, where the real field reports the data type of
        /// its column.
        /// </summary>
        public Type DataType { get; }
        public int AreaIndex { get; set; }
        public string ExpressionFieldName { get; set; }
        public string UnboundFieldName { get; set; }
        public string UnboundExpression { get; set; }
        public FieldUnboundColumnType UnboundType { get; set; }
        public FieldGroupInterval GroupInterval { get; set; }
        public FieldSortOrder SortOrder { get; set; }
        public FieldSummaryType SummaryType { get; set; }
        public FieldSummaryDisplayType SummaryDisplayType { get; set; }
        public bool ShowSummaryTypeName { get; set; }
        public PivotGridCustomTotalCollection CustomTotals { get; } = new PivotGridCustomTotalCollection();
        public FieldTotalsVisibility TotalsVisibility { get; set; }
        public bool ShowTotals { get; set; } = true;
        public bool ShowCustomTotals { get; set; }
        public int TopValueCount { get; set; }
        public bool TopValueShowOthers { get; set; }
        public PivotGridFieldFilterValues FilterValues { get; } = new PivotGridFieldFilterValues();
        public PivotGridGroup Group { get; set; }
        public string CellFormat { get; set; }
        public string EmptyCellText { get; set; }

        // The pivot core's field behind this one.
        public static implicit operator PivotGridFieldBase(PivotGridField field) => field == null ? null : field.field ??= new PivotGridFieldBase();
    }
}
