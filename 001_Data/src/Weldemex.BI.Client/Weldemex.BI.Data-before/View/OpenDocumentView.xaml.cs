/*
 * Lets the user pick an analysis, report or sheet in a dialog whose selection and opening logic
 * sits in OpenDocumentViewModel, which receives both grids and a close callback. The window
 * handles presentation. It restores the main grid's layout from an XML file on start and writes it
 * back on Close(bool) or on cancel. It persists, through UserSettingsService on Loaded and
 * Closing, a toggle that switches between the list grid and the card grid. It shows Pin or unPin
 * menu entries by the selected document's pinned state, and it collapses or expands tree nodes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using Weldemex.BI.Data.ViewModel;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using Weldemex.BI.Data.DataLayer;
using System.IO;
using Weldemex.BI.Data.Service;

namespace Weldemex.BI.Data.View
{
    /// <summary>
    /// Interaction logic for OpenDocumentView.xaml
    /// </summary>
    public partial class OpenDocumentView : DXWindow
    {
        public OpenDocumentViewModel ViewModel { get; }

        /// <summary>
        /// When no window is given, the dialog is owned by OwnerWindow.Current; CenterOwner then
        /// centres it over that owner.
        /// </summary>
        public OpenDocumentView(DocumentType documentType, Window window = null)
        {
            Log.Trace("Okno otwierania dokumentu.");
            InitializeComponent();
            if (window != null)
                Owner = window;
            else
                Owner = OwnerWindow.Current;                               
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            DataContext = ViewModel = new OpenDocumentViewModel(documentType, Close, DXDataGrid, DXDataGridCard);
            SetTitle(documentType);

            // LoadReportLayout must run after InitializeComponent, since it uses DXDataGrid.
            LoadReportLayout();
        }


        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// Saves the grid layout first, then reports dialogResult to the dialog's caller and
        /// closes.
        /// </summary>
        public void Close(bool dialogResult)
        {
            SaveReportLayout();
            DialogResult = dialogResult;
            Close();
        }

        private void SetTitle(DocumentType documentType)
        {
            // Any other document type leaves Title unchanged.
            switch (documentType)
            {
                case DocumentType.Analysis:
                    Title = "Wybór analizy";
                    break;
                case DocumentType.Report:
                    Title = "Wybór raportu";
                    break;
                case DocumentType.Sheet:
                    Title = "Wybór arkusza";
                    break;
                default:
                    break;
            }
        }
        #region TreeListView
        public void SaveReportLayout()
        {            
            // Every document type shares one layout file, LayoutReport.xml, in the user's
            // application data folder.
            SaveLayout(MainSDataLayer.GetUserAppDataPath() + "\\LayoutReport.xml");
        }

        public void LoadReportLayout()
        {
            // With no file yet, the grid keeps its default layout.
            if (File.Exists(MainSDataLayer.GetUserAppDataPath() + "\\LayoutReport.xml"))
                RestoreLayout(MainSDataLayer.GetUserAppDataPath() + "\\LayoutReport.xml");
        }

        public void SaveLayout(string path)
        {           
            DXDataGrid.SaveLayoutToXml(path);
        }

        public void RestoreLayout(string path)
        {
            // A failing restore is shown to the user and swallowed, so an unreadable layout file
            // does not stop the constructor and the window still opens.
            try
            {
                DXDataGrid.RestoreLayoutFromXml(path);
            }
            catch (Exception exception) { ErrorInfoView.Show(exception); }

        }
        #endregion

        private void DXWindow_Closing(object sender, CancelEventArgs e)
        {
            // zapis stanu ToggleSwitch
            try
            {

                // Stores the toggle state on every close, whatever the dialog result; a failing
                // store is only logged.
                UserSettingsService.SetActiveModel(toggle.IsChecked);

            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // odczyt stanu ToggleSwitch
            try
            {
                // Reads the stored state once the window is loaded; if the read fails, it is only
                // logged and the toggle keeps its current value.
                toggle.IsChecked = UserSettingsService.GetActiveModel();
               
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }

        private void BtnAnuluj_Click(object sender, RoutedEventArgs e)
        {
            // Cancel saves the layout as Close(bool) does, but leaves DialogResult unset.
            SaveReportLayout();            
            Close();
        }
        /// <summary>
        /// Otwarcie dokumentu po dwukrotnym kliknięciu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click opens the selected document only when CanOpen allows it.
            if (ViewModel.CanOpen())
                ViewModel.Open();
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var c = sender as ContextMenu;
            try
            {
                // With no selected document, the menu items keep whatever visibility they had
                // before.
                if (ViewModel.SelectedDocument == null)
                    return;
                // Pin and unPin are matched by element name, and exactly one of the two is shown:
                // a pinned document shows unPin and hides Pin, an unpinned one the reverse.
                var isPinned = DataService.IsPinned(ViewModel.SelectedDocument.Id, ViewModel.documentType);
                foreach (var item in c.Items)
                {
                    if (item is MenuItem)
                    {
                        var i = item as MenuItem;
                        if (isPinned)
                        {
                            if (i.Name == "unPin")
                                i.Visibility = Visibility.Visible;
                            if (i.Name == "Pin")
                                i.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            if (i.Name == "unPin")
                                i.Visibility = Visibility.Collapsed;
                            if (i.Name == "Pin")
                                i.Visibility = Visibility.Visible;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Errors, such as a failing pinned lookup, are logged and the menu still opens.
                Log.Error(ex);
            }
        }


        private void ToggleSwitch_Checked(object sender, RoutedEventArgs e)
        {
           // The swap is skipped while either grid field is still null.
           if(DXDataGrid!=null&&DXDataGridCard!=null)
            {
                // Checked shows the card grid and hides the main grid; Unchecked does the reverse.
                DXDataGridCard.Visibility = Visibility.Visible;
                DXDataGrid.Visibility = Visibility.Collapsed;
            }
            
        }

        private void ToggleSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            if (DXDataGrid != null && DXDataGridCard != null)
            {
                DXDataGrid.Visibility = Visibility.Visible;
                DXDataGridCard.Visibility = Visibility.Collapsed;
            }
            
        }

        private void Zwin_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // With a selection, only the first selected row's node and its descendants are
            // collapsed; with none, every node in treeListView1 is.
            var iArray = GetSelectedRowHandles();
            if (iArray.Count() > 0)
            {
                var node = GetNodeByRowHandle(iArray[0]);
                node.CollapseAll();
            }
            else
                treeListView1.CollapseAllNodes(); 
        }

        private void Rozwin_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            var iArray = GetSelectedRowHandles();
            // Same rule as Zwin_Click, but expanding.
            if (iArray.Count() > 0)
            {
                var node = GetNodeByRowHandle(iArray[0]);
                node.ExpandAll();
            }
            else
                treeListView1.ExpandAllNodes(); 
        }

        private void ZwinWszystko_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            CollapseExpandAll(true);
        }

        private void RozwinWszystko_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            CollapseExpandAll(false);
        }
        /// <summary>
        /// True collapses and false expands all nodes of treeList's view.
        /// </summary>
        void CollapseExpandAll(bool collapse)
        {
            if (collapse)
                treeList.View.CollapseAllNodes();
            else
                treeList.View.ExpandAllNodes();
        }
        public TreeListNode GetNodeByRowHandle(int i)
        {
            return treeListView1.GetNodeByRowHandle(i);
        }
        public int[] GetSelectedRowHandles()
        {
            return treeList.GetSelectedRowHandles();
        }

        private void PopupMenu_Opened(object sender, EventArgs e)
        {
            var popupMenu = sender as DevExpress.Xpf.Bars.PopupMenu;
            try
            {
                if (ViewModel.SelectedDocument == null)
                    return;
                // Same Pin/unPin rule as ContextMenu_Opened, applied to bar button items through
                // IsVisible.
                var isPinned = DataService.IsPinned(ViewModel.SelectedDocument.Id, ViewModel.documentType);
                foreach (var item in popupMenu.Items)
                {
                    if (item is DevExpress.Xpf.Bars.BarButtonItem)
                    {
                        var i = item as DevExpress.Xpf.Bars.BarButtonItem;
                        if (i.Name == "unPin")                            
                                i.IsVisible = isPinned;
                        if (i.Name == "Pin")
                            i.IsVisible = !isPinned;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
