// Stand-in for DevExpress WPF Grid v20.2 (not served here): types and members the project uses; they do nothing.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid
{
    public enum AutoGenerateColumnsMode { None, AddNew }
    public enum MultiSelectMode { None, Row }

    /// <summary>
    /// These are plain CLR properties here, so a XAML binding on FieldName or Header fails, while
    /// in DevExpress they are dependency properties.
    /// </summary>
    public class ColumnBase : DependencyObject
    {
        public string FieldName { get; set; }
        public object Header { get; set; }
        public bool ReadOnly { get; set; }
        public double Width { get; set; }
        public DevExpress.Xpf.Editors.Settings.BaseEditSettings EditSettings { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public bool FixedWidth { get; set; }
        public bool AllowEditing { get; set; } = true;
        public DataTemplate CellTemplate { get; set; }
        public string UnboundExpression { get; set; }
        public DevExpress.Data.UnboundColumnType UnboundType { get; set; }
        public DevExpress.Data.Filtering.Helpers.ClauseType AutoFilterCriteria { get; set; }
    }

    public class GridColumn : ColumnBase { }
    public class TreeListColumn : GridColumn { }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        public GridColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName);
    }

    public abstract class DataControlBase : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(DataControlBase));
        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public ColumnBase CurrentColumn { get; set; }
        public object CurrentItem { get; set; }
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(DataControlBase));
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IList SelectedItems { get; set; }
        public MultiSelectMode SelectionMode { get; set; }
        /// <summary>
        /// None of these events is ever raised here, even when ItemsSource or SelectedItem changes,
        /// unlike the DevExpress controls.
        /// </summary>
        public event EventHandler<ItemsSourceChangedEventArgs> ItemsSourceChanged;
        public event SelectedItemChangedEventHandler SelectedItemChanged;
        public event EventHandler<CurrentColumnChangedEventArgs> CurrentColumnChanged;

        protected DataControlBase() { Loaded += OnLoaded; }
        protected virtual void OnLoaded(object sender, RoutedEventArgs e) { }
        public void RefreshData() { }
        public DevExpress.Data.Filtering.CriteriaOperator FilterCriteria { get; set; }
        public Collection<object> GroupSummary { get; } = new Collection<object>();
        public Collection<object> TotalSummary { get; } = new Collection<object>();
        public void ClearMRUFilter() { }
        public void ClearSorting() { }
        public void ClearGrouping() { }
        /// <summary>
        /// Always an empty array here, and SelectItem, the Clear methods and the layout save and
        /// restore methods do nothing; in DevExpress they act on the rows, filter, sorting,
        /// grouping and layout.
        /// </summary>
        public int[] GetSelectedRowHandles() => new int[0];
        public void SelectItem(int rowHandle) { }
        public void UnselectAll() { }
        public void SaveLayoutToXml(string path) { }
        public void RestoreLayoutFromXml(string path) { }
        public void SaveLayoutToStream(Stream stream) { }
        public void RestoreLayoutFromStream(Stream stream) { }
    }

    public class GridControl : DataControlBase
    {
        public DataViewBase View { get; set; }
        public AutoGenerateColumnsMode AutoGenerateColumns { get; set; }
        public event EventHandler<CustomColumnDisplayTextEventArgs> CustomColumnDisplayText;
    }

    public class TreeListControl : DataControlBase
    {
        public TreeListView View { get; set; }
        public event EventHandler<TreeListSelectionChangedEventArgs> SelectionChanged;
    }

    public abstract class DataViewBase : Control, DevExpress.Xpf.Printing.IPrintableControl
    {
        public static readonly DependencyProperty SearchControlProperty = DependencyProperty.Register("SearchControl", typeof(Control), typeof(DataViewBase));
        public Control SearchControl { get => (Control)GetValue(SearchControlProperty); set => SetValue(SearchControlProperty, value); }
        /// <summary>
        /// Setting FocusedRowHandle here moves no focus and raises no FocusedRowHandleChanged, and
        /// the Show methods open nothing, unlike DevExpress.
        /// </summary>
        public int FocusedRowHandle { get; set; }
        public event EventHandler<FocusedRowHandleChangedEventArgs> FocusedRowHandleChanged;
        public event EventHandler<FilterPopupEventArgs> ShowFilterPopup;
        public void ShowSearchPanel(bool moveFocus) { }
        public bool IsColumnChooserVisible { get; set; }
        public BaseEdit ActiveEditor { get; set; }
        public event EventHandler<UnboundExpressionEditorEventArgs> UnboundExpressionEditorCreated;
        public void ShowColumnChooser() { }
        public void ShowEditor() { }
        public void ShowFilterEditor(ColumnBase column) { }
        public void ShowUnboundExpressionEditor(ColumnBase column) { }
    }

    public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);

    public class TableView : DataViewBase
    {
        public event GridMenuEventHandler ShowGridMenu;
        public bool ShowGroupPanel { get; set; }
        public bool AllowEditing { get; set; }
        public GroupSummaryDisplayMode GroupSummaryDisplayMode { get; set; }
    }
    public class CardView : DataViewBase { }

    public class TreeListView : DataViewBase
    {
        public string KeyFieldName { get; set; }
        public string ParentFieldName { get; set; }
        public string ImageFieldName { get; set; }
        public bool ShowNodeImages { get; set; }
        public bool AutoExpandAllNodes { get; set; }
        public bool AllowEditing { get; set; } = true;
        public bool ShowIndicator { get; set; }
        public bool AutoWidth { get; set; }
        public bool ShowColumnHeaders { get; set; } = true;
        public bool ImmediateUpdateRowPosition { get; set; }
        public event TreeListCellValueChangedEventHandler CellValueChanging;
        public Collection<TreeListNode> Nodes { get; } = new Collection<TreeListNode>();
        public Collection<object> RowCellMenuCustomizations { get; } = new Collection<object>();
        public event TreeListCellValueChangedEventHandler CellValueChanged;
        public void BestFitColumns() { }
        public void CollapseAllNodes() { }
        public void ExpandAllNodes() { }
        /// <summary>
        /// Always null here, and the expand, collapse and best-fit methods do nothing, unlike
        /// DevExpress TreeListView.
        /// </summary>
        public TreeListNode GetNodeByRowHandle(int rowHandle) => null;
    }

    public class TreeListNode
    {
        public object Content { get; set; }
        public bool HasChildren => Nodes.Count > 0;
        public int Level { get; set; }
        public TreeListNode ParentNode { get; set; }
        public Collection<TreeListNode> Nodes { get; } = new Collection<TreeListNode>();
        public bool? IsChecked { get; set; }
        public void CollapseAll() { }
        public void ExpandAll() { }
    }

    // The grid's scrolling panel (IScrollInfo).
    public class DataPresenter : StackPanel { }

    public class ItemsSourceChangedEventArgs : EventArgs { }
    public class CurrentColumnChangedEventArgs : EventArgs { public ColumnBase NewColumn { get; set; } }
    public class FocusedRowHandleChangedEventArgs : EventArgs { }
    public class SelectedItemChangedEventArgs : EventArgs { public object NewItem { get; set; } }
    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

    public class GridMenuEventArgs : EventArgs
    {
        public GridMenuType MenuType { get; set; }
        public Collection<object> Customizations { get; } = new Collection<object>();
    }

    public class FilterPopupEventArgs : EventArgs
    {
        public ColumnBase Column { get; set; }
        public ComboBoxEdit ComboBoxEdit { get; set; }
    }
}

namespace DevExpress.Xpf.Grid.TreeList
{
    public class TreeListSelectionChangedEventArgs : EventArgs { }
    public class TreeListCellValueChangedEventArgs : EventArgs
    {
        public TreeListNode Node { get; set; }
        public object Value { get; set; }
    }
    public delegate void TreeListCellValueChangedEventHandler(object sender, TreeListCellValueChangedEventArgs e);
}

namespace DevExpress.Xpf.Grid.DragDrop
{
    public class TreeListDragDropManager : DevExpress.Mvvm.UI.Interactivity.Behavior
    {
        public event TreeListDropEventHandler Drop;
        public event EventHandler<TreeListStartDragEventArgs> StartDrag;
        public event EventHandler<TreeListDroppedEventArgs> Dropped;
    }

    public class TreeListDropEventArgs : EventArgs { }
    public delegate void TreeListDropEventHandler(object sender, TreeListDropEventArgs e);
    public class TreeListDroppedEventArgs : EventArgs { }
    public class TreeListStartDragEventArgs : EventArgs { }
}
