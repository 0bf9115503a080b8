/*
 * Shows a dialog that lists the distinct values of one pivot field from a DataTable as checkable
 * rows and reports the user's choice back through the public fields filterItem and
 * advancedFilterItem. The constructors store the data source and field, build the rows with
 * SetValueIdList, and then restore earlier checks with SetChecked; that order matters because
 * SetChecked walks the list the builder produced. Date fields become a year, half-year, quarter,
 * month and day tree linked by Id and Parent, and the row with Id -2 ("Wszystko") mirrors whether
 * everything is checked. Checkbox edits spread down to descendants and up to ancestors, and they
 * clear any advanced criteria. The advanced-filter button instead rebuilds the checks from a table
 * that AdvanceFilterView returns. The OK button closes with DialogResult true only when the
 * Changed flag was set.
 */
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Utils;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using DevExpress.Xpf.ExpressionEditor;
using DevExpress.Xpf.PivotGrid;
using DevExpress.Xpf.PivotGrid.Internal;
using Weldemex.BI.Adhoc.Model;
using Weldemex.BI.Adhoc.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Data;

namespace Weldemex.BI.Adhoc.View
{
    /// <summary>
    /// Interaction logic for FilterValuesView.xaml
    /// </summary>
    public partial class FilterValuesView : DXWindow
    {
        #region FIELDS

        /// <summary>
        /// Filled only by the constructor that takes group fields, through GetGroupList.
        /// </summary>
        List<string> groupFields = new List<string>();
        /// <summary>
        /// On entry this holds the earlier selection, which SetChecked matches by Id;
        /// okButton_Click replaces it with the field and the current rows for the caller to read.
        /// </summary>
        public KeyValuePair<PivotGridField, List<FilterValue>> filterItem;

        /// <summary>
        /// The rows bound to gridControl; every handler changes these objects in place, and the
        /// item with Id -2 is the select-all row.
        /// </summary>
        public List<FilterValue> values;

        private PivotGridField filteredField;

        private object dataSource;

        /// <summary>
        /// Replaced with a null criteria by RemoveAdvance on any checkbox edit, so a manual edit
        /// drops the advanced criteria.
        /// </summary>
        public KeyValuePair<PivotGridField, CriteriaOperator> advancedFilterItem;

        private CriteriaOperator filterCriteria;

        /// <summary>
        /// Set by checkbox edits, by Reverse and by an accepted advanced filter; it decides the OK
        /// button's DialogResult.
        /// </summary>
        private bool Changed = false;
        #endregion

        #region CONSTRUCTORS          
        /// <summary>
        /// Only loads the XAML; values stays null here.
        /// </summary>
        public FilterValuesView()
        {
            InitializeComponent();
            this.treeListView.Loaded += TreeListView_Loaded;
        }

        public FilterValuesView(KeyValuePair<PivotGridField, List<FilterValue>> keyValuePair, KeyValuePair<PivotGridField, CriteriaOperator> keyValuePai)
        {
            InitializeComponent();
            this.treeListView.Loaded += TreeListView_Loaded;
        }

        /// <summary>
        /// dataSource and filteredField must be set before SetValueIdList, which reads both;
        /// SetChecked must run afterwards because it walks the built rows.
        /// </summary>
        public FilterValuesView(KeyValuePair<PivotGridField, List<FilterValue>> filterItem, KeyValuePair<PivotGridField, CriteriaOperator> advancedFilterItem, object dataSource)
        {
            this.Title = filterItem.Key.Caption;
            this.dataSource = dataSource;
            InitializeComponent();
            this.filteredField = filterItem.Key;
            this.filterItem = filterItem;
            this.advancedFilterItem = advancedFilterItem;
            this.SetValueIdList();
            this.SetChecked();
            this.treeListView.Loaded += TreeListView_Loaded;
        }

        /// <summary>
        /// When EditMode is false, the grid is bound to an empty list, so SetChecked finds nothing
        /// to mark.
        /// </summary>
        public FilterValuesView(KeyValuePair<PivotGridField, List<FilterValue>> filterItem, KeyValuePair<PivotGridField, CriteriaOperator> advancedFilterItem, bool EditMode, object dataSource)
        {
            this.Title = filterItem.Key.Caption;
            this.dataSource = dataSource;
            InitializeComponent();
            this.filteredField = filterItem.Key;
            this.filterItem = filterItem;
            this.advancedFilterItem = advancedFilterItem;

            if(EditMode)
                this.SetValueIdList();
            else
            {
                this.SetValueIdListViewMode();
            }

            this.SetChecked();
            this.treeListView.Loaded += TreeListView_Loaded;
        }

        /// <summary>
        /// Converts the group fields first and otherwise behaves like the three-argument
        /// constructor.
        /// </summary>
        public FilterValuesView(KeyValuePair<PivotGridField, List<FilterValue>> filterItem, KeyValuePair<PivotGridField, CriteriaOperator> advancedFilterItem, List<PivotGridField> groupFields, object dataSource)
        {
            this.groupFields = GetGroupList(groupFields);
            this.dataSource = dataSource;
            this.Title = filterItem.Key.Caption;
            InitializeComponent();
            this.filteredField = filterItem.Key;
            this.filterItem = filterItem;
            this.advancedFilterItem = advancedFilterItem;
            this.SetValueIdList();
            this.SetChecked();
            this.treeListView.Loaded += TreeListView_Loaded;
        }

        #endregion

        #region EVENT HANDLERS
        /// <summary>
        /// Detaches itself, so it runs once per window; it has no other effect.
        /// </summary>
        private void TreeListView_Loaded(object sender, RoutedEventArgs e)
        {
            this.treeListView.Loaded -= TreeListView_Loaded;
        }

        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Keeps the third dot-separated segment without brackets, so "a.b.[Name]" gives "Name"; a
        /// name with fewer than three segments throws IndexOutOfRangeException.
        /// </summary>
        private List<string> GetGroupList(List<PivotGridField> fields)
        {
            var list = new List<string>();
            foreach (var f in fields)
            {
                var spl = f.FieldName.Split('.');
                var replaced = spl[2].Replace("[", "").Replace("]", "");
                list.Add(replaced);
            }

            return list;
        }
        /// <summary>
        /// Assigns the same list to values and to ItemsSource, so the grid rows and values are the
        /// same objects.
        /// </summary>
        public void SetValueIdList()
        {
            this.gridControl.ItemsSource = values = SetValueIdList(this.dataSource, filteredField);
        }

        /// <summary>
        /// A data source that is not a DataTable yields only the select-all row.
        /// </summary>
        public static List<FilterValue> SetValueIdList(object dataSource, PivotGridField filteredField)
        {
            List<FilterValue> values = new List<FilterValue>();

            if (dataSource is DataTable)
            {
                var table = dataSource as DataTable;
                var fieldName = filteredField.FieldName;
                // Group rows take negative Ids from -3 downward and day rows take positive Ids
                // from 1, so the two counters never collide and -2 stays free for select-all. For
                // example, the dates 2023-02-10 and 2023-02-15 give year Id -3, half-year -4,
                // quarter -5, month -6, then day Ids 1 and 2, both with Parent -6.
                if (filteredField.DataType == typeof(DateTime) || filteredField.DataType == typeof(DateTime?))
                {
                    var dates = table.Rows.Cast<DataRow>().Select(x => x[fieldName] as DateTime?).Distinct().OrderBy(x => x).ToList();
                    values = new List<FilterValue>();

                    int StartValue = -3;
                    int StartDayValue = 1;

                    foreach (var date in dates)
                    {
                        if (date != null)
                        {
                            // Years are matched by text only because they sit at the root; lower
                            // levels are also matched by Parent, so the same quarter under two
                            // years stays separate.
                            var year = values.FirstOrDefault(x => x.DisplayValue == date.Value.Year.ToString());
                            if (year == null)
                            {
                                values.Add(year = new FilterValue() { DisplayValue = date.Value.Year.ToString(), IsChecked = false, Id = StartValue--, Parent = 0 });
                            }
                            var halfYear = values.FirstOrDefault(x => x.DisplayValue == date.Value.GetHalfYear() && x.Parent == year.Id);
                            if (halfYear == null)
                            {
                                values.Add(halfYear = new FilterValue() { DisplayValue = date.Value.GetHalfYear(), IsChecked = false, Id = StartValue--, Parent = year.Id });
                            }
                            var quarter = values.FirstOrDefault(x => x.DisplayValue == date.Value.GetQuarter() && x.Parent == halfYear.Id);
                            if (quarter == null)
                            {
                                values.Add(quarter = new FilterValue() { DisplayValue = date.Value.GetQuarter(), IsChecked = false, Id = StartValue--, Parent = halfYear.Id });
                            }

                            var month = values.FirstOrDefault(x => x.DisplayValue == date.Value.GetMonthName() && x.Parent == quarter.Id);
                            if (month == null)
                            {
                                values.Add(month = new FilterValue() { DisplayValue = date.Value.GetMonthName(), IsChecked = false, Id = StartValue-- });
                                month.Parent = quarter.Id;
                            }

                            values.Add(new FilterValue() { DisplayValue = date.Value.ToString("yyyy-MM-dd"), Id = StartDayValue++, Parent = month.Id, IsChecked = false });
                        }
                    }

                    // All null dates share one "(Puste)" root row that takes the next positive Id.
                    if (dates.Any(x => x == null))
                        values.Add(new FilterValue() { DisplayValue = "(Puste)", IsChecked = false, Id = StartDayValue++, Parent = 0 });

                    // Sorted by display text; days sort by date because of their yyyy-MM-dd
                    // format.
                    values = values.OrderBy(x => x.DisplayValue).ToList();
                }
                else if (filteredField.Tag is PivotGridField && ((filteredField.Tag as PivotGridField).DataType == typeof(DateTime) || (filteredField.Tag as PivotGridField).DataType == typeof(DateTime?)))
                {
                    fieldName = (filteredField.Tag as PivotGridField).FieldName;
                    if (filteredField.FieldName.EndsWith(".ROK"))
                    {
                        // Years are turned into text, and missing dates become "(Puste)".
                        var years = table.Rows.Cast<DataRow>().Select(x => x[fieldName] as DateTime?).Select(x => x.HasValue ? x.Value.Year.ToString() : "(Puste)").Distinct().OrderBy(x => x).ToList();
                        values = years.Select(x => new FilterValue() { DisplayValue = x, IsChecked = false }).Distinct().ToList();
                    }
                    else if (filteredField.FieldName.EndsWith(".PÓŁROCZE"))
                        values = new List<FilterValue>() { new FilterValue() { DisplayValue = "(Puste)", IsChecked = false }, new FilterValue() { DisplayValue = "1 półrocze", IsChecked = false }, new FilterValue() { DisplayValue = "2 półrocze", IsChecked = false } };
                    else if (filteredField.FieldName.EndsWith(".KWARTAŁ"))
                        values = new List<FilterValue>() { new FilterValue() { DisplayValue = "(Puste)", IsChecked = false }, new FilterValue() { DisplayValue = "1 kwartał", IsChecked = false }, new FilterValue() { DisplayValue = "2 kwartał", IsChecked = false }, new FilterValue() { DisplayValue = "3 kwartał", IsChecked = false }, new FilterValue() { DisplayValue = "4 kwartał", IsChecked = false } };
                    else if (filteredField.FieldName.EndsWith(".MIESIĄC"))
                        values = new List<FilterValue>() { new FilterValue() { DisplayValue = "(Puste)", IsChecked = false }, new FilterValue() { DisplayValue = "01 styczeń", IsChecked = false }, new FilterValue() { DisplayValue = "02 luty", IsChecked = false }, new FilterValue() { DisplayValue = "03 marzec", IsChecked = false }, new FilterValue() { DisplayValue = "04 kwiecień", IsChecked = false }, new FilterValue() { DisplayValue = "05 maj", IsChecked = false }, new FilterValue() { DisplayValue = "06 czerwiec", IsChecked = false }, new FilterValue() { DisplayValue = "07 lipiec", IsChecked = false }, new FilterValue() { DisplayValue = "08 sierpień", IsChecked = false }, new FilterValue() { DisplayValue = "09 wrzesień", IsChecked = false }, new FilterValue() { DisplayValue = "10 październik", IsChecked = false }, new FilterValue() { DisplayValue = "11 listopad", IsChecked = false }, new FilterValue() { DisplayValue = "12 grudzień", IsChecked = false } };
                    else if (filteredField.FieldName.EndsWith(".DZIEŃ"))
                    {
                        // Null dates are removed, and one "(Puste)" row is then put first whether
                        // or not the data has nulls.
                        var dates = table.Rows.Cast<DataRow>().Select(x => x[fieldName] as DateTime?).Distinct().OrderBy(x => x).ToList();
                        values = dates.Where(x => x.HasValue).Select(x => new FilterValue() { IsChecked = false, DisplayValue = x.HasValue ? x.Value.ToString("yyyy-MM-dd") : "" }).ToList();
                        values.Insert(0, new FilterValue() { DisplayValue = "(Puste)", IsChecked = false });
                    }

                    // Ids follow list position (1..n), and no Parent is set, so these rows form a
                    // flat list.
                    for (int i = 0; i < values.Count; i++)
                        values[i].Id = i + 1;
                }
                else
                {
                    // Each cell is turned into text with ToString, so DBNull becomes an empty
                    // string, and the texts are then made distinct and ordered.
                    values = table.Rows.Cast<DataRow>().Select(x => x[fieldName].ToString()).Distinct().OrderBy(x => x).Select(x => new FilterValue() { DisplayValue = x, IsChecked = false }).ToList();

                    for (int i = 0; i < values.Count; i++)
                        values[i].Id = i + 1;
                }
            }


            // Every branch ends with the select-all row at the top.
            values.Insert(0, new FilterValue() { IsChecked = false, DisplayValue = "Wszystko", Id = -2 });

            return values;
        }

        private void SetValueIdListViewMode()
        {
            this.values = new List<FilterValue>();
            this.gridControl.ItemsSource = this.values;
        }

        /// <summary>
        /// An empty earlier selection means no filter, so every row is checked. Otherwise each row
        /// copies the check state of the earlier item with the same Id and is false if none exists.
        /// Flat lists get new positional Ids on each build, so a match relies on the values keeping
        /// their positions.
        /// </summary>
        private void SetChecked()
        {
            if (filterItem.Value.Count > 0)
            {
                foreach (var item in this.values)
                {
                    var i = filterItem.Value.FirstOrDefault(x => x.Id == item.Id);
                    if (i != null)
                        item.IsChecked = i.IsChecked;
                    else item.IsChecked = false;
                }

                // Recomputes the tree nodes' check states from the bottom up.
                foreach (TreeListNode node in this.treeListView.Nodes)
                {
                    IsCheckedNode(node);
                }

            }
            else
            {
                foreach (var item in this.values)
                {
                    item.IsChecked = true;
                }
            }

            // Makes the grid redraw the changed IsChecked values.
            this.gridControl.RefreshData();
        }

        /// <summary>
        /// Sets children before their parent: a node becomes true if all its children are true and
        /// false if all are false; otherwise it becomes null (indeterminate). For example, children
        /// true and false give null, and children false and null also give null.
        /// </summary>
        private void IsCheckedNode(TreeListNode node)
        {
            if (!node.HasChildren) return;

            foreach (TreeListNode n in node.Nodes)
            {
                IsCheckedNode(n);
            }

            var trueChildren = node.Nodes.Where(x => x.IsChecked == true).Count();
            if (trueChildren == 0)
            {
                if (node.Nodes.Where(x => !x.IsChecked.HasValue).Count() > 0)
                    node.IsChecked = default(bool?);
                else
                    node.IsChecked = false;
            }
            else
            {
                if (node.Nodes.Count == trueChildren)
                    node.IsChecked = true;
                else node.IsChecked = default(bool?);
            }
        }
        #endregion

        #region BUTTONS CLICK
        /// <summary>
        /// Select-all is handled first, then propagation down for nodes with children, then
        /// propagation up for any child or any root without children. Afterwards the select-all row
        /// is synced again, the advanced criteria are dropped and Changed is set.
        /// </summary>
        private void TreeListView_CellValueChanging(object sender, DevExpress.Xpf.Grid.TreeList.TreeListCellValueChangedEventArgs e)
        {
            if (e.Node.Content is FilterValue)
            {
                if ((e.Node.Content as FilterValue).Id == -2)
                {
                    this.SelectAllCellChanged((bool?)e.Value);
                }
                if (e.Node.HasChildren)
                {
                    ParentCellChanged(e.Node.Content as FilterValue, (bool?)e.Value);
                }
                if (e.Node.Level > 0 || (!e.Node.HasChildren && e.Node.Level == 0))
                {
                    bool? check = (bool?)e.Value;
                    // Unchecking a child first marks its parent indeterminate; ChildCellChanged
                    // then recomputes the parent.
                    if (check == false && e.Node.ParentNode != null)
                        (e.Node.ParentNode.Content as FilterValue).IsChecked = default(bool?);

                    ChildCellChanged(e.Node.Content as FilterValue, (bool?)e.Value);
                }

                this.SetAllSelected();
                this.RemoveAdvance();
                Changed = true;
            }
        }

        private void RemoveAdvance()
        {
            advancedFilterItem = new KeyValuePair<PivotGridField, CriteriaOperator>(filteredField, null);
        }
        /// <summary>
        /// Every row except select-all is included, and date group rows too, since they are part of
        /// values.
        /// </summary>
        private void SelectAll(bool selected)
        {
            foreach (var item in this.values.Where(x => x.Id != -2).ToList())
            {
                item.IsChecked = selected;
            }
        }

        private FilterValue GetSelectAllItem()
        {
            // First throws if no select-all row exists; SetAllSelected checks for one before
            // calling this.
            return this.values.Where(x => x.Id == -2).First();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // filterItem is overwritten even when nothing changed and DialogResult becomes false.
            this.filterItem = new KeyValuePair<PivotGridField, List<FilterValue>>(this.filteredField, this.values);
            if (Changed)
            {
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                this.DialogResult = false;
                this.Close();
            }
        }

        /// <summary>
        /// Returns false if any child of Id is false or null, and returns true when Id has no
        /// children.
        /// </summary>
        private bool CheckIfAllChildrenChecked(long Id)
        {
            if (values.Exists(x => x.Parent == Id && (x.IsChecked == false || x.IsChecked == null)))
                return false;
            return true;
        }

        /// <summary>
        /// Compares the unchecked-child count with the total child count, so an Id with no children
        /// gives 0 == 0, which is true.
        /// </summary>
        private bool CheckIfAllChildrenUnchecked(long Id)
        {
            if (values.Where(x => x.Parent == Id && x.IsChecked == false).Count() == values.Where(x => x.Parent == Id).Count())
                return true;
            return false;
        }

        private bool CheckIfParentIsChecked(long parentId)
        {
            // A missing parent gives null, which does not equal true, so the method returns false.
            if (values.Where(x => x.Id == parentId).FirstOrDefault()?.IsChecked == true)
                return true;
            return false;
        }

        /// <summary>
        /// Select-all becomes true unless another row is false; indeterminate (null) rows do not
        /// count as unchecked.
        /// </summary>
        private void SetAllSelected()
        {
            if (!values.Exists(x => x.Id == -2))
                return;
            if (values.Where(x => x.Id != -2).ToList().Exists(x => x.IsChecked == false))
                GetSelectAllItem().IsChecked = false;
            else GetSelectAllItem().IsChecked = true;
        }

        /// <summary>
        /// Sets the parent's state and then calls ActLikeChild on it, so the update climbs to the
        /// grandparents; an Id that matches no row, such as the root Parent 0, does nothing.
        /// </summary>
        private void CheckParent(long parentId, bool? check)
        {
            if (values.Exists(x => x.Id == parentId))
            {
                var parent = values.Where(x => x.Id == parentId).First();
                parent.IsChecked = check;
                this.ActLikeChild(parent);
            }
        }
        #endregion

        #region CELL VALUE CHANGING
        /// <summary>
        /// A null from the checkbox counts as false, and the whole subtree then takes the parent's
        /// value.
        /// </summary>
        private void ParentCellChanged(FilterValue parent, bool? value)
        {
            if (!value.HasValue) parent.IsChecked = false;
            else parent.IsChecked = value.Value;

            bool isChecked = parent.IsChecked.Value;

            ActLikeParent(parent, isChecked);
        }

        /// <summary>
        /// Walks the Parent links depth-first, giving each descendant the same state.
        /// </summary>
        private void ActLikeParent(FilterValue parent, bool? isChecked)
        {
            foreach (FilterValue child in values.Where(x => x.Parent == parent.Id))
            {
                child.IsChecked = isChecked;
                ActLikeParent(child, isChecked);
            }

            parent.IsChecked = isChecked;
        }

        /// <summary>
        /// A null from the checkbox counts as false before the change climbs to the ancestors.
        /// </summary>
        private void ChildCellChanged(FilterValue child, bool? value)
        {
            if (!value.HasValue) child.IsChecked = false;
            else child.IsChecked = value.Value;

            ActLikeChild(child);
        }

        /// <summary>
        /// The three checks run in order, and the last one that applies wins. For example, siblings
        /// false and false first trigger the second check (null) and then the third (false);
        /// siblings true and true under an unchecked parent set it to true.
        /// </summary>
        private void ActLikeChild(FilterValue child)
        {
            if (CheckIfAllChildrenChecked(child.Parent) && !CheckIfParentIsChecked(child.Parent))
            {
                CheckParent(child.Parent, true);
            }
            if (!CheckIfAllChildrenChecked(child.Parent))
            {
                CheckParent(child.Parent, null);
            }
            if (CheckIfAllChildrenUnchecked(child.Parent))
            {
                CheckParent(child.Parent, false);
            }
        }


        private void SelectAllCellChanged(DevExpress.Xpf.Grid.TreeList.TreeListCellValueChangedEventArgs eventArg)
        {
            this.SelectAll(eventArg.Value == null ? false : true);
        }

        /// <summary>
        /// A null select-all value counts as false.
        /// </summary>
        private void SelectAllCellChanged(bool? value)
        {
            if (!value.HasValue) SelectAll(false);
            else SelectAll(value.Value);
        }
        #endregion

        private void BtnAdvancedFilter_Click(object sender, RoutedEventArgs e)
        {
            // The earlier criteria are passed on only when a field is present.
            if (advancedFilterItem.Key != null)
                this.filterCriteria = advancedFilterItem.Value;
            else
                this.filterCriteria = null;

            AdvanceFilterView view = new AdvanceFilterView(dataSource, filterCriteria, this.filteredField, false);
            view.ShowDialog();

            // On acceptance, the new criteria are stored and the checkboxes are rebuilt from the
            // dialog's filtered table.
            if (view.DialogResult == true)
            {
                this.Changed = true;
                this.advancedFilterItem = new KeyValuePair<PivotGridField, CriteriaOperator>(this.filterItem.Key, view.GetFilterCriteria());
                this.SetAdvanced(view.sourceTable);
            }
        }

        /// <summary>
        /// Clears every check, then checks the first row whose display text matches the column's
        /// text in each row of the filtered view. The select-all row is synced at the end.
        /// </summary>
        private void SetAdvanced(DataTable source)
        {
            this.SelectAll(false);

            // ToTable applies the DefaultView's row filter and sort.
            var dt = source.DefaultView.ToTable();
            foreach (DataRow row in dt.Rows)
            {
                if (dt.Columns.Contains(advancedFilterItem.Key.FieldName))
                {
                    string s = row[advancedFilterItem.Key.FieldName].ToString();
                    if (values.Exists(x => x.DisplayValue == s))
                    {
                        values.Where(x => x.DisplayValue == s).FirstOrDefault().IsChecked = true;
                    }
                }
                else if (this.advancedFilterItem.Key.Tag is PivotGridField)
                {
                }
            }

            this.SetAllSelected();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Binds the grid to a new list of the checked rows only; those are the same objects, so
        /// edits there still change values.
        /// </summary>
        private void chBoxShowChecked_Checked(object sender, RoutedEventArgs e)
        {
            var checkedList = values.Where(x => x.IsChecked == true).ToList();
            this.gridControl.ItemsSource = checkedList;
        }

        private void chBoxShowChecked_Unchecked(object sender, RoutedEventArgs e)
        {
            this.gridControl.ItemsSource = values;
        }

        /// <summary>
        /// Flips every true or false row and leaves null rows as they are; select-all flips only
        /// when it was true.
        /// </summary>
        private void ReverseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Changed = true;
            foreach (var item in this.values)
            {
                if (item.DisplayValue != "Wszystko")
                    item.IsChecked = item.IsChecked != null ? !item.IsChecked.Value : (bool?)null;
                else
                {
                    if (item.IsChecked == true)
                        item.IsChecked = item.IsChecked != null ? !item.IsChecked.Value : (bool?)null; ;
                }
            }

            // Counts all true rows against the rows other than select-all. For example, with three
            // values all true and select-all false after the flip, 3 equals 3, so select-all
            // becomes true.
            if (this.values.Where(x => x.IsChecked == true).Count() == this.values.Where(x => x.DisplayValue != "Wszystko").Count())
            {
                foreach (var all in this.values.Where(x => x.DisplayValue == "Wszystko")) all.IsChecked = true;
            }


            // Rebinds to the full list, or to the checked subset when the show-checked box is on.
            this.gridControl.ItemsSource = this.values;

            if (this.chBoxShowChecked.IsChecked == true)
            {
                var checkedList = this.values.Where(x => x.IsChecked == true).ToList();
                this.gridControl.ItemsSource = checkedList;
            }
        }
    }
}
