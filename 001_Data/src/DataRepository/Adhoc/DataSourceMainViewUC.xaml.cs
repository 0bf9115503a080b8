/*
 * Hosts a docked workspace around a source list, with three panels (lAdhoc, lSpreadsheet, lReport)
 * that toolbar buttons show or hide, and it persists the dock layout. On first load it builds the
 * SourceListViewModel. It then keeps an in-memory copy of the layout as defined in XAML and
 * applies the user's saved layout file if one exists. The reset command reloads that in-memory
 * copy, and the save command writes the current layout to an XML file in the user's app-data
 * folder. Closing, from the view model or the close button, is handed to the closeAdhoc callback
 * supplied by the host.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using Weldemex.BI.Data.DataLayer;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Data.View
{
    public partial class DataSourceMainViewUC : UserControl
    {
        SourceListViewModel mainWindowViewModel;
        private readonly Window parent;
        private readonly Action closeAdhoc;
        private readonly Action<SmEntity> openDocument;
        /// <summary>
        /// Holds the layout captured before any saved file is applied. It is null if the capture
        /// failed, and then ResetLayout does nothing.
        /// </summary>
        private byte[] DefaultViewBuffer;

        public DataSourceMainViewUC(Window parent, Action closeAdhoc, Action<SmEntity> openDocument)
        {
            this.parent = parent;
            this.closeAdhoc = closeAdhoc;
            this.openDocument = openDocument;
            InitializeComponent();

            // Work that needs the view model waits for Loaded, and Init makes sure repeated Loaded
            // events do not redo it.
            Loaded += DataSourceMainViewUC_Loaded;
            RegisterButtonActions();
        }

        private void DataSourceMainViewUC_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        public void Init()
        {
            // Loaded can fire again when the control is re-attached, so the view model and the
            // layout snapshot are created only the first time.
            if (mainWindowViewModel == null)
            {
                // One view model serves both the source list and the whole control. Close is
                // passed in so the view model can ask the host to close.
                sourceList.DataContext = DataContext = mainWindowViewModel = new SourceListViewModel(Close, parent, openDocument);

                // Order matters here. The snapshot must be taken before RestoreLayout, or the
                // "default" would be the user's saved layout.
                SaveAsDefaultLayout();
                RestoreLayout();
            }
        }

        /// <summary>
        /// The dialog result is ignored, and closing is left entirely to the host callback, which
        /// may be null.
        /// </summary>
        private void Close(bool dialogResult)
        {
            closeAdhoc?.Invoke();
        }

        private void SaveLayout(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            SaveLayout();
        }

        private void DefaultLayout(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            ResetLayout();
        }

        private void RegisterButtonActions()
        {
            var dockController = DockManager.DockController;

            // Restores the panel if it is closed and closes it otherwise.
            void ShowHide(LayoutPanel panel)
            {
                if (panel.Closed) dockController.Restore(panel);
                else dockController.Close(panel);
            }

            bAdhoc.ItemClick += (s, e) => ShowHide(lAdhoc);
            bSpreadsheet.ItemClick += (s, e) => ShowHide(lSpreadsheet);
            bReport.ItemClick += (s, e) => ShowHide(lReport);
            // Reopens whichever of the three panels are closed and leaves open panels where they
            // are.
            bDefaultView.ItemClick += (s, e) =>
            {
                if (lAdhoc.Closed) dockController.Restore(lAdhoc);
                if (lSpreadsheet.Closed) dockController.Restore(lSpreadsheet);
                if (lReport.Closed) dockController.Restore(lReport);
            };
        }

        const string customLayoutFile = "LayoutDataSources.xml";

        public void SaveAsDefaultLayout()
        {
            byte[] layoutBuffer = null;
            // Without the manager element there is nothing to capture, and the existing buffer is
            // left unchanged.
            if (manager == null)
                return;

            try
            {
                var workspaceManager = DevExpress.Xpf.Core.WorkspaceManager.GetWorkspaceManager(manager) as DevExpress.Xpf.Core.WorkspaceManager;
                workspaceManager.CaptureWorkspace("workspace");

                using (var source = new MemoryStream())
                {
                    workspaceManager.SaveWorkspace("workspace", source);
                    layoutBuffer = source.ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            // This is assigned even after an exception, so a failed capture clears any earlier
            // snapshot.
            DefaultViewBuffer = layoutBuffer;
        }

        public void SaveLayout()
        {
            try
            {
                if (manager == null)
                    return;

                var workspaceManager = DevExpress.Xpf.Core.WorkspaceManager.GetWorkspaceManager(manager) as DevExpress.Xpf.Core.WorkspaceManager;
                workspaceManager.CaptureWorkspace("workspace");
                // Overwrites the per-user layout file. Errors such as an unwritable folder are
                // logged and not rethrown.
                workspaceManager.SaveWorkspace("workspace", GetLayoutPath());
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        string GetLayoutPath()
        {
            return Path.Combine(MainSDataLayer.GetUserAppDataPath(), customLayoutFile);
        }

        public void RestoreLayout()
        {
            try
            {
                if (manager == null)
                    return;

                string layoutPath = GetLayoutPath();
                // When no saved file exists, the layout defined in XAML stays in place.
                if (!File.Exists(layoutPath))
                    return;

                var workspaceManager = DevExpress.Xpf.Core.WorkspaceManager.GetWorkspaceManager(manager) as DevExpress.Xpf.Core.WorkspaceManager;
                workspaceManager.LoadWorkspace("workspace", layoutPath);
                workspaceManager.ApplyWorkspace("workspace");
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        internal void ResetLayout()
        {
            try
            {
                // A null or empty buffer, left by a capture that never ran or failed, leaves the
                // layout as it is.
                if (DefaultViewBuffer?.Length > 0)
                {
                    using (var source = new MemoryStream(DefaultViewBuffer))
                    {
                        var workspaceManager = DevExpress.Xpf.Core.WorkspaceManager.GetWorkspaceManager(manager) as DevExpress.Xpf.Core.WorkspaceManager;
                        workspaceManager.LoadWorkspace("workspace", source);
                        workspaceManager.ApplyWorkspace("workspace");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void bClose_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            closeAdhoc?.Invoke();
        }
    }
}
