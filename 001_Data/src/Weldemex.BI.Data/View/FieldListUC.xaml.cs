/*
 * A WPF user control that shows a caller-supplied list of CustomPivotField items in its structGrid
 * and declares the handlers for its context menus, tree drag-and-drop and check toggles. Data
 * comes in only through the second constructor, which binds the list as the grid's items source;
 * nothing in the class reads or writes that list afterwards. Every handler here has an empty body,
 * so menu clicks, check changes, drops and right-clicks leave the grid and the fields as they are.
 */
using DevExpress.Xpf.PivotGrid;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.UserControls.Forms;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldemex.BI.Data.View
{
    /// <summary>
    /// Logika interakcji dla klasy FieldListUC.xaml
    /// </summary>
    public partial class FieldListUC : UserControl
    {
        /// <summary>
        /// Builds the control from its markup with no items source, so structGrid stays empty until
        /// a caller assigns one.
        /// </summary>
        public FieldListUC()
        {
            InitializeComponent();
        }
        /// <summary>
        /// InitializeComponent must run first because it creates structGrid from the markup;
        /// touching structGrid before that call would hit a null reference.
        /// </summary>
        public FieldListUC(List<CustomPivotField> customPivotFields)
        {
            InitializeComponent();
            // The grid is bound to the caller's list itself, not to a copy. List<T> raises no
            // change notifications, so items added or removed later do not appear until
            // ItemsSource is reassigned or the view is refreshed.
            structGrid.ItemsSource = customPivotFields;
        }

        #region StructMenu

        /// <summary>
        /// In this region the Opened handler and every item click below have empty bodies, so none
        /// of these items changes any field, filter or calculated entry from this code.
        /// </summary>
        private void StructMenu_Opened(object sender, RoutedEventArgs e)
        {

        }

        private void MnuItemRows_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemColumns_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemFiltr_Click(object sender, RoutedEventArgs e)
        {

        }

        private void MnuItemValues_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemNar_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemOdchyl_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemCalculatedEdit_Click(object sender, RoutedEventArgs e)
        {

        }

        private void MnuItemCalculatedDelete_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemCalcultaed_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemFilterEdit_Click(object sender, RoutedEventArgs e)
        {

        }

        private void MnuItemFilterDelete_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemGlobalFilter_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemGlobalFilterDelete_Click(object sender, RoutedEventArgs e)
        {

        }



        #endregion

        #region ColumnMenu

        /// <summary>
        /// The column menu follows the same pattern: its open, move, filter and limit handlers are
        /// empty, so choosing an item leaves the column and its data unchanged.
        /// </summary>
        private void ColumnMenu_Opened(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemRemove_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemStartCol_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemLeftCol_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemRightCol_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemEndCol_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemColumnFiltr_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemValuesLimit_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each toggle has both a Checked and an Unchecked handler, and both are empty, so turning
        /// an item on or off applies no summary setting to the field.
        /// </summary>
        private void MnuItemAll_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemAll_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemSum_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemSum_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemAvg_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemAvg_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemMin_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemMin_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemMax_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemMax_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemCount_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemCount_Unchecked(object sender, RoutedEventArgs e)
        {
        }


        #endregion

        /// <summary>
        /// The right-button preview is not marked handled here, so the event keeps routing, and
        /// selection and context-menu behavior stay with the tree control's defaults.
        /// </summary>
        private void treeStruct_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// The drop handler leaves its TreeListDropEventArgs untouched, so the drag-drop manager's
        /// default drop handling is neither changed nor cancelled here.
        /// </summary>
        private void TreeListDragDropManager_Drop(object sender, DevExpress.Xpf.Grid.DragDrop.TreeListDropEventArgs e)
        {
        }
        /// <summary>
        /// The edit and delete items for calculated values have empty bodies, so no calculated
        /// value is edited or removed from this code.
        /// </summary>
        private void MnuItemCalculatedDeleteValue_Click(object sender, RoutedEventArgs e)
        {

        }

        private void MnuItemCalculatedEditValue_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Each miRank and miProc Checked handler is empty, so switching between these options
        /// applies nothing to the grid.
        /// </summary>
        private void miRankRowDesc_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void miRankColDesc_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void miRankRowAsc_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void miRankColAsc_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void miProcAll_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void miProcRow_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void miProcColPar_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void miProcRowPar_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// StartDrag leaves its event args unchanged, so whether a drag may start, and what it
        /// carries, is decided by the drag-drop manager's defaults.
        /// </summary>
        private void TreeListDragDropManager_StartDrag(object sender, DevExpress.Xpf.Grid.DragDrop.TreeListStartDragEventArgs e)
        {
        }

        /// <summary>
        /// The Var, VarPop, Dev, DevPop, SumStart, SumEnd and SumNon toggles repeat the empty
        /// Checked and Unchecked pairing used above.
        /// </summary>
        private void MnuItemVar_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemVar_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemVarPop_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemVarPop_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemDev_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemDev_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemDevPop_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemDevPop_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemSumStart_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemSumStart_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemSumEnd_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemSumEnd_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemSumNon_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemSumNon_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        #region RowMenu

        /// <summary>
        /// The row menu mirrors the column menu with remove, start, left, right, end, filter and
        /// limit items, all with empty bodies.
        /// </summary>
        private void RowMenu_Opened(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemRemoveRow_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemStart_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemLeft_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemRight_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemEnd_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemFiltrRow_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemRowLimit_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region ValueMenu

        /// <summary>
        /// The value menu repeats the same item set for value fields, and none of its handlers acts
        /// on the fields.
        /// </summary>
        private void ValueMenu_Opened(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemRemoveValue_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemStartVal_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemLeftVal_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemRightVal_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemEndVal_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MnuItemFiltrValue_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// This handler sits outside the regions and, like its miProc siblings above, does nothing
        /// when checked.
        /// </summary>
        private void miProcCol_Checked(object sender, RoutedEventArgs e)
        {

        }
    }
}
