// Stand-in for DevExpress WPF PivotGrid v20.2 (not served here): the pivot types the ad-hoc analyses (011) use; they do nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.PivotGrid
{
    public enum FieldSummaryType { Sum, Count, Average, Max, Min, StdDev, StdDevp, Var, Varp, Custom }
    public enum AllowHideFieldsType { Never, Always }
    public enum FieldValueType { Value, GrandTotal }
    public enum PivotGridMenuType { Header, FieldValue, Cell }
    public enum FieldRowTotalsLocation { Near, Far, Tree }
    public enum FieldColumnTotalsLocation { Near, Far }
    public enum DataFieldArea { None, ColumnArea, RowArea }
    public enum FieldSortOrder { Ascending, Descending }
    public enum FieldGroupInterval { Default, Date }
    public enum FieldTotalsVisibility { AutomaticTotals, CustomTotals, None }
    public enum FieldFilterType { Excluded, Included }
    public enum FieldListLayout { StackedDefault, StackedSideBySide }

    public class PivotGridFieldCollection : ObservableCollection<PivotGridField>
    {
        public PivotGridField Add() { var field = new PivotGridField(); Add(field); return field; }
        public PivotGridField GetFieldByName(string name) => this.FirstOrDefault(x => x.Name == name);
    }

    public class PivotGridCustomTotal
    {
        public FieldSummaryType SummaryType { get; set; }
        public string Format { get; set; }
        public object Tag { get; set; }
    }

    public class PivotGridCustomTotalCollection : Collection<PivotGridCustomTotal>
    {
        public bool Contains(FieldSummaryType type) => this.Any(x => x.SummaryType == type);
        public void Add(FieldSummaryType type) => Add(new PivotGridCustomTotal { SummaryType = type });
    }

    public class PivotGridFieldFilterValues
    {
        public FieldFilterType FilterType { get; set; }
        public void Clear() { }
        /// <summary>
        /// Clear and SetValues do nothing here, so FilterType and the field's filter stay
        /// unchanged; in DevExpress they reset or replace the filter values and type.
        /// </summary>
        public void SetValues(object[] values, FieldFilterType filterType, bool showBlanks) { }
    }

    public class PivotGridGroup
    {
        public string Caption { get; set; }
        public DevExpress.XtraPivotGrid.PivotGroupFilterValues FilterValues { get; } = new DevExpress.XtraPivotGrid.PivotGroupFilterValues();
    }

    public class PivotGridMultiSelection { public List<System.Drawing.Point> SelectedCells { get; } = new List<System.Drawing.Point>(); }

    public class PivotSummaryValue
    {
        public object Summary { get; set; }
        public object Min { get; set; }
        public object Max { get; set; }
        public object Count { get; set; }
        public object Average { get; set; }
        public object CustomValue { get; set; }
    }

    public class PivotFieldEventArgs : RoutedEventArgs { public PivotGridField Field { get; set; } }
    public class PivotFieldPropertyChangedEventArgs : PivotFieldEventArgs { }

    public class PivotFieldAreaChangingEventArgs : PivotFieldEventArgs
    {
        public FieldArea NewArea { get; set; }
        public bool Allow { get; set; } = true;
    }

    public class PivotFieldDisplayTextEventArgs : PivotFieldEventArgs
    {
        public FieldValueType ValueType { get; set; }
        public string DisplayText { get; set; }
    }

    public class PivotCellBaseEventArgs : RoutedEventArgs
    {
        public PivotGridField DataField { get; set; }
        public PivotGridField RowField { get; set; }
        public PivotGridField ColumnField { get; set; }
        public FieldValueType RowValueType { get; set; }
        public FieldValueType ColumnValueType { get; set; }
        public object Value { get; set; }
        public object DrillDownDataSource { get; set; }
        /// <summary>
        /// Always null here, while DevExpress returns the field's value for the cell.
        /// </summary>
        public object GetFieldValue(PivotGridField field) => null;
    }

    public class PivotCellEventArgs : PivotCellBaseEventArgs { }
    public class PivotCellValueEventArgs : PivotCellBaseEventArgs { }
    public class PivotCellDisplayTextEventArgs : PivotCellBaseEventArgs { public string DisplayText { get; set; } }

    public class PivotCustomSummaryEventArgs : EventArgs
    {
        public PivotGridField DataField { get; set; }
        public PivotSummaryValue SummaryValue { get; set; } = new PivotSummaryValue();
        public object CustomValue { get; set; }
    }

    public class PopupMenuShowingEventArgs : RoutedEventArgs
    {
        public PivotGridMenuType MenuType { get; set; }
        public object TargetElement { get; set; }
        public List<BarItem> Items { get; } = new List<BarItem>();
        public Collection<object> Customizations { get; } = new Collection<object>();
    }

    public class PivotGridPopupMenu : PopupMenu { }
    public class FieldValueElementData { public PivotGridField Field { get; set; } }
    public class PivotExcelFieldListControl : Control { }
    public class DefaultFieldList : ColumnChooserBase, IColumnChooser { public object Container { get; set; } }
}

namespace DevExpress.Xpf.PivotGrid.Internal
{
    public class FieldHeader : Control { public PivotGridField Field { get; set; } }
    public class TreeViewFieldsPresenter : TreeView { }
}
