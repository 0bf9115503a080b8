/*
 * Hosts a tabbed workspace of spreadsheet documents that all share one ribbon and one bar manager.
 * Open wraps each new or file-loaded control in a SpreadsheetPanel tab and wires its context menu,
 * modified-flag and selection handlers. When the selected tab changes, the ribbon is taken from
 * the previous control and given to the new one, or parked on a placeholder control when no
 * spreadsheet is selected. The SpreadsheetItem dependency property holds the active control and
 * pushes each change into MainViewModel, which also does the saving and data source refreshes.
 */
using DevExpress.Spreadsheet;
using DevExpress.Utils.Commands;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Spreadsheet;
using DevExpress.Xpf.Spreadsheet.Menu;
using DevExpress.Xpf.Spreadsheet.UI;
using DevExpress.XtraSpreadsheet.Commands;
using Microsoft.Win32;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Framework;
using Weldemex.BI.Spreadsheet.ViewModel;
using Weldemex.BI.UserControls;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataModel = Weldemex.BI.Data.Model;

namespace Weldemex.BI.Spreadsheet.View
{
    /// <summary>
    /// Interaction logic for SpreadsheetUC.xaml
    /// </summary>
    public partial class SpreadsheetUC : UserControl
    {
        /// <summary>
        /// Every change of the value runs PropertyChanged, which hands the new control to
        /// MainViewModel.
        /// </summary>
        public static readonly DependencyProperty SpreadsheetItemProperty =
        DependencyProperty.Register("SpreadsheetItem", typeof(SmSpreadsheetControl), typeof(SpreadsheetUC),
        new FrameworkPropertyMetadata(new PropertyChangedCallback(PropertyChanged)));


        /// <summary>
        /// Placeholder control with no model; it holds the shared ribbon and bar manager before any
        /// tab opens and whenever no spreadsheet tab is selected.
        /// </summary>
        SmSpreadsheetControl init = new SmSpreadsheetControl(null);



        public SpreadsheetUC()
        {
            InitializeComponent();
            // Ribbon setup waits until the named XAML elements are loaded.
            Loaded += Spreadsheet_Loaded;
        }

        public SmSpreadsheetControl SpreadsheetItem
        {
            get
            {
                return (SmSpreadsheetControl)GetValue(SpreadsheetItemProperty);
            }
            set
            {
                SetValue(SpreadsheetItemProperty, value);
            }
        }

        /// <summary>
        /// The metadata needs a static callback, so this forwards to the instance; d is always a
        /// SpreadsheetUC because that is the owner type.
        /// </summary>
        static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SpreadsheetUC).SpreadsheetItemChanged(e);
        }
        private void SpreadsheetItemChanged(DependencyPropertyChangedEventArgs e)
        {
            // The control is assigned only when DataContext is a MainViewModel, but the status bar
            // is refreshed in every case, including when the new value is null.
            if (DataContext is MainViewModel)
                (DataContext as MainViewModel).SpreadsheetItem = e.NewValue as SmSpreadsheetControl;
            (DataContext as MainViewModel)?.UpdateStatusBar();


        }


        private void Spreadsheet_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself so it runs only on the first Loaded.
            Loaded -= Spreadsheet_Loaded;

            init.BarManager = barManager1;
            init.Ribbon = ribbonControl1;


            // Both buttons are gated by the same create permission.
            biFileNew.IsEnabled = PermissionService.CanCreateNewSpreadsheet();
            biFileOpen.IsEnabled = PermissionService.CanCreateNewSpreadsheet();
        }






        /// <summary>
        /// Both the old tab's control and the placeholder give up the ribbon before it is
        /// reassigned, so at most one control holds the ribbon and bar manager at a time.
        /// </summary>
        void DocumentGroup_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
    
            SpreadsheetPanel oldSp = e.OldItem as SpreadsheetPanel;
            if(oldSp!=null && oldSp.spreadsheetItem!=null)
            {
                oldSp.spreadsheetItem.BarManager = null;
                oldSp.spreadsheetItem.Ribbon = null;
            }
            if(init.BarManager != null)
            {
                init.BarManager = null;
                init.Ribbon = null;
            }


            // Reads group.SelectedItem, not e.NewItem, to decide who gets the ribbon.
            SpreadsheetPanel sp =  group.SelectedItem as SpreadsheetPanel;
            if (sp == null || sp.spreadsheetItem == null)
            {

                // No spreadsheet tab is selected: clearing SpreadsheetItem also clears the view
                // model through the property callback, and the placeholder takes the ribbon back.
                SpreadsheetItem = null;
                init.BarManager = barManager1;
                init.Ribbon = ribbonControl1;
                return;
            }

            // Re-adds the document group to lgg if it is no longer among its items.
            if (!lgg.Items.Contains(group))
                lgg.Items.Add(group);

            sp.spreadsheetItem.BarManager = barManager1;
            sp.spreadsheetItem.Ribbon = ribbonControl1;
            SpreadsheetItem = sp.spreadsheetItem;
            // Focus moves to the sheet so keyboard input goes to the newly selected document.
            SpreadsheetItem?.Focus();
        }



        public void OpenNew()
        {
            // A new empty model with the formula bar shown, opened in a tab titled "Nowy".
            SmSpreadsheetControl spr = new SmSpreadsheetControl(new DataModel.Spreadsheet
                ()) {  ShowFormulaBar = true };
            Open(spr, "Nowy");


        }

        internal void Open(SmSpreadsheetControl spreadsheetItem, string title)
        {
            spreadsheetItem.PopupMenuShowing += SpreadsheetItem_PopupMenuShowing;
            spreadsheetItem.ModifiedChanged += Spreadsheet_ModifiedChanged;
            spreadsheetItem.SelectionChanged += (s, e) => (DataContext as MainViewModel)?.UpdateStatusBar();
            SpreadsheetPanel sp = new SpreadsheetPanel(spreadsheetItem, title);
            group.Items.Add(sp);
            // Activating the panel makes it the selected tab, so the selection handler gives it
            // the ribbon.
            dockManager.Activate(sp);
        }

        public void OpenNewWithRings()
        {
            // OpenNew runs behind a waiting indicator, and any exception is shown through
            // ErrorInfoView.
            ShowWaitingRings.Show(() => { OpenNew(); }, ex => { ErrorInfoView.Show(ex); });
        }

        private void SpreadsheetItem_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {

            // Only cell, chart, paste, pivot table and picture menus get the data source items.
            if (e.MenuType == SpreadsheetMenuType.Cell ||
                e.MenuType == SpreadsheetMenuType.Chart ||
                e.MenuType == SpreadsheetMenuType.Paste ||
                e.MenuType == SpreadsheetMenuType.PivotTableOptions ||
                e.MenuType == SpreadsheetMenuType.Picture||
                e.MenuType == SpreadsheetMenuType.Cell)
            {
                SmSpreadsheetControl control = sender as SmSpreadsheetControl;
                DataModel.Spreadsheet model = control?.Spreadsheet;
                DevExpress.Spreadsheet.Worksheet sheet=control?.ActiveWorksheet;
                var ActiveCell = control?.ActiveCell;


                // Looks for the data source whose ObjectName equals the name of the object under
                // the menu: for a pivot table menu, the pivot table containing the active cell;
                // for a chart menu, the selected chart; otherwise the table containing the active
                // cell. For example, right-clicking a cell inside table "Sales" matches a data
                // source whose ObjectName is "Sales".
                SpreadheetDataSource ds = null;
                if(model?.DataSources!=null && sheet!=null)
                foreach (SpreadheetDataSource ds1 in model.DataSources)
                {
                    if (e.MenuType == SpreadsheetMenuType.PivotTableOptions)
                    {
                        PivotTable tab = sheet.PivotTables.FirstOrDefault(x=>x.Location.Range.Contains(
                            ActiveCell));
                                if (tab!=null && tab.Name == ds1.ObjectName)
                                {
                                    ds = ds1;
                                    break;
                                }
                    }
                   else  if (e.MenuType == SpreadsheetMenuType.Chart)
                    {
                        var diag = sheet.SelectedChart;
                        if (diag!=null && diag.Name == ds1.ObjectName)
                        {
                            ds = ds1;
                            break;
                        }
                    }
                    else
                    {
                        Table tab = sheet.Tables.FirstOrDefault(x => x.Range.Contains(ActiveCell));
                        if (tab != null && tab.Name == ds1.ObjectName)
                        {
                            ds = ds1;
                            break;
                        }
                    }
                }


                // With no match, the menu is left as it is.
                if (ds != null)
                {
                    // The item actions capture ds; "Parametry" is offered only when the data
                    // source has at least one parameter.
                    BarButtonItem bar = new BarButtonItem() { Content = "Źródło danych" };
                    bar.ItemClick += (object s, ItemClickEventArgs p) => ShowDataSourceName(ds);
                    BarButtonItem bar1 = new BarButtonItem() { Content = "Odśwież" };
                    bar1.ItemClick += (object s, ItemClickEventArgs p) => Refresh(ds);
                    e.Menu.Items.Add(bar);
                    e.Menu.Items.Add(bar1);
                    if (ds.Parameters.Count>0)
                    {
                        BarButtonItem bar2 = new BarButtonItem() { Content = "Parametry" };
                        bar2.ItemClick += (object s, ItemClickEventArgs p) => Parameters(ds);
                        e.Menu.Items.Add(bar2);
                    }
                }
            }
        }

        private void Refresh(SpreadheetDataSource dataSource)
        {
            (DataContext as MainViewModel).Refresh(dataSource);
        }

        /// <summary>
        /// Errors opening the parameter dialog are only logged, whereas ShowDataSourceName shows
        /// its errors to the user.
        /// </summary>
        private void Parameters(SpreadheetDataSource dataSource)
        {
            try
            {
                ParameterView view = new ParameterView(dataSource, DataContext as MainViewModel);
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void ShowDataSourceName(SpreadheetDataSource dataSource)
        {
            try
            {
                // The properties dialog opens only when the name lookup returns a non-empty name.
                string name = Weldemex.BI.Data.DataService.GetDataSourceName(dataSource.DataSourceId);
                if (!string.IsNullOrEmpty(name))
                    new DataSourceProperties(name).ShowDialog();
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        /// <summary>
        /// Finds the owning tab by walking up from the control, and when the control becomes
        /// modified appends "*" to the caption once; the asterisk is never removed here.
        /// </summary>
        void Spreadsheet_ModifiedChanged(object sender, EventArgs e)
        {
            SpreadsheetControl spreadsheetItem = sender as SpreadsheetControl;
            var modPanel = LayoutHelper.FindParentObject<SpreadsheetPanel>(spreadsheetItem);
            if (modPanel != null)
            {
                if (spreadsheetItem.Modified)
                {
                    string caption = modPanel.Caption.ToString();
                    if (!caption.EndsWith("*"))
                        modPanel.Caption = caption + "*";
                }
            }


        }

        private void biFileNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenNewWithRings();
        }

        private void save_Click(object sender, ItemClickEventArgs e)
        {


            // Save-as acts on the active control only.
            SpreadsheetItem?.SaveDocumentAs();

        }

        private void dockManager_DockItemClosing(object sender, ItemCancelEventArgs e)
        {

            // The save prompt appears only when the control is modified and its caption already
            // carries the "*" mark.
            var spreadsheetControl = (e.Item as SpreadsheetPanel)?.spreadsheetItem;
            if (spreadsheetControl!=null &&  spreadsheetControl.Modified 
                && ((e.Item as SpreadsheetPanel).Caption).ToString().EndsWith("*"))
            {
                // Without edit permission, the tab closes with no prompt and the changes are
                // discarded.
                if (PermissionService.CanEdit(spreadsheetControl.Spreadsheet, DocumentType.Other))
                {

                    // Declining closes the tab without saving; a failed save cancels the close so
                    // the tab and its changes stay open.
                    QuestionView question = new QuestionView("Zapisać zmiany?");
                    if (question.ShowDialog() == true)
                    {
                        try
                        {
                        (DataContext as MainViewModel)?.Save(spreadsheetControl);
                        }
                        catch (Exception ex)
                        {
                            ErrorInfoView.Show(ex, "Nie udało się zapisać arkusza.");
                            e.Cancel = true;
                        }
                    }
                }


            }
        }

        private void Open_Click(object sender, ItemClickEventArgs e)
        {
            OpenFileDialog open = new OpenFileDialog();
            // Accepts .xls, .xlsx and .xlsm files.
            open.Filter = "Excel Files|*.xls;*.xlsx;*.xlsm";
            if (open.ShowDialog() == true)
            {
                ShowWaitingRings.Show(() =>
                {
                    // The document loads from the chosen path, and the tab title is the file name
                    // without its directory.
                    SmSpreadsheetControl spr = new SmSpreadsheetControl(new DataModel.Spreadsheet
                        ()) {  ShowFormulaBar = true };
                    spr.DocumentSource = open.FileName;
                    Open(spr, open.SafeFileName);
                });
            }

        }

        private void BarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {

        }

        /// <summary>
        /// This handler and the one below cancel both the start of docking and docking itself, so
        /// tabs cannot be dragged out or redocked.
        /// </summary>
        private void dockManager_DockItemStartDocking(object sender, ItemCancelEventArgs e)
        {
            e.Cancel = true;

        }

        private void dockManager_DockItemDocking(object sender, DockItemDockingEventArgs e)
        {
            e.Cancel = true;
        }

        private void biFileQuickPrint_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Quick print runs through the DevExpress command on the active control and does
            // nothing when no document is selected.
            SpreadsheetItem?.CreateCommand(SpreadsheetCommandId.FileQuickPrint).Execute();
        }

        private void bSheet_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (sender is BarCheckItem bItem)
            {
                if (!(group.SelectedItem is SpreadsheetPanel spreadsheetPanel))
                    return;
                // The panel is closed when the item is unchecked; a checked item passes false, and
                // a null IsChecked also ends up false through GetValueOrDefault.
                bool? isTopLevel = !bItem.IsChecked;

                spreadsheetPanel.SetPanelClosed(isTopLevel.GetValueOrDefault());
            }
        }

        /// <summary>
        /// Rebuilt on every opening: old items are cleared and unused data sources dropped before
        /// listing.
        /// </summary>
        private void PopupMenu_Opening(object sender, CancelEventArgs e)
        {
            (sender as PopupMenu).Items.Clear();

            SpreadsheetItem?.ClearUnusedDataSources();

            // Opening is cancelled when there is no active control or model, or the model has no
            // data sources.
            if (SpreadsheetItem == null || SpreadsheetItem.Spreadsheet?.DataSources.Any() != true)
            {
                e.Cancel = true;
                return;
            }
            foreach (var item in SpreadsheetItem.Spreadsheet.DataSources)
            {
                // Each data source gets an item that refreshes only that source.
                BarButtonItem bar = new BarButtonItem() { Content = item.Name };
                bar.ItemClick += (object s, ItemClickEventArgs args) =>
                {
                    (DataContext as MainViewModel).Refresh(item);
                };
                (sender as PopupMenu).Items.Add(bar);
            }
            // A "Wszystkie" item that refreshes every source is added after a separator, but only
            // when there are two or more sources.
            if (SpreadsheetItem.Spreadsheet.DataSources.Count > 1)
            {
                (sender as PopupMenu).Items.Add(new BarItemSeparator());
                BarButtonItem bar = new BarButtonItem() { Content = "Wszystkie" };
                bar.ItemClick += (object s, ItemClickEventArgs args) =>
                {
                    (DataContext as MainViewModel).Refresh();
                };
                (sender as PopupMenu).Items.Add(bar);
            }
        }
    }
}
