/*
 * Shows the notifications list in a docking layout with attachment and history panels, and binds a
 * new NotificationsViewModel whose close action and attachment opener come from the caller. On
 * first load, the current docking workspace is captured in memory as the default layout. A
 * per-user layout file, if one exists, is then applied over it. Toolbar items show or hide either
 * panel, restore both panels, save the live layout to that file, or reapply the in-memory default.
 * The grid shows fixed text in place of empty dates and author names.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Framework;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Notifications
{
    /// <summary>
    /// Interaction logic for NotificationsUC.xaml
    /// </summary>
    public partial class NotificationsUC : UserControl
    {
        private const string customLayoutFile = "LayoutNotifications.xml";

        /// <summary>
        /// Serialised workspace captured on load; null when the capture failed or was skipped.
        /// </summary>
        private byte[] DefaultViewBuffer;

        public NotificationsViewModel ViewModel { get; private set; }

        public NotificationsUC(Action close, Action<NotificationAttachment> openAttachment)
        {
            InitializeComponent();
            DataContext = ViewModel = new NotificationsViewModel(openAttachment);
            ViewModel.CloseAction += close;
            RegisterButtonActions();
            Loaded += NotificationsUC_Loaded;
        }

        private void NotificationsUC_Loaded(object sender, RoutedEventArgs e)
        {
            // Capturing must come before restoring, so the buffer holds the starting layout and
            // not the user's saved one; in the reverse order, reset would only reapply the user
            // layout.
            SaveAsDefaultLayout();
            RestoreLayout();
            // Unsubscribes because Loaded can fire again when the control re-enters the visual
            // tree, which would overwrite the captured default and the user's current arrangement.
            Loaded -= NotificationsUC_Loaded;
        }

        private void SaveLayout(object sender, ItemClickEventArgs e)
        {
            SaveLayout();
        }

        private void DefaultLayout(object sender, ItemClickEventArgs e)
        {
            ResetLayout();
        }

        private void RegisterButtonActions()
        {
            var dockController = DockManager.DockController;

            // Reopens a closed panel and closes an open one; the handlers ignore the bool that the
            // dock controller returns.
            bool toggleShowPanel(LayoutPanel panel)
            {
                if (panel.Closed)
                    return dockController.Restore(panel);
                else
                    return dockController.Close(panel);
            }

            bNotificationAttachments.ItemClick += (s, e) => toggleShowPanel(lpNotificationAttachments);
            bNotificationHistory.ItemClick += (s, e) => toggleShowPanel(lpNotificationHistory);
            // Restores whichever of the two panels is closed and leaves open ones alone; the saved
            // layout file is not touched.
            bDefaultView.ItemClick += (s, e) =>
            {
                if (lpNotificationAttachments.Closed)
                    dockController.Restore(lpNotificationAttachments);
                if (lpNotificationHistory.Closed)
                    dockController.Restore(lpNotificationHistory);
            };
        }

        /// <summary>
        /// Changes only the displayed text, never the cell value. Author columns treat both null
        /// and empty strings as missing, while the two date columns react only to null.
        /// </summary>
        private void NotificationsGrid_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            switch (e.Column.FieldName)
            {
                case "RecentDispatchDate":
                    if (e.Value == null)
                        e.DisplayText = "nie wysyłano";
                    break;
                case "AuthorName":
                case "ModificationAuthorName":
                    if (string.IsNullOrEmpty((string)e.Value))
                        e.DisplayText = "usunięty";
                    break;
                case "NextPlannedDispatch":
                    if (e.Value == null)
                        e.DisplayText = "nie zaplanowano";
                    break;
            }
        }

        /// <summary>
        /// Serialises the live workspace into a byte array under the shared name "workspace". On
        /// any exception, the buffer is set to null, which turns ResetLayout into a no-op.
        /// </summary>
        public void SaveAsDefaultLayout()
        {
            byte[] data = null;
            // This early return leaves any earlier buffer unchanged.
            if (manager == null) return;

            try
            {
                var workspaceManager = WorkspaceManager.GetWorkspaceManager(manager) as WorkspaceManager;
                workspaceManager.CaptureWorkspace("workspace");
                using (MemoryStream stream = new MemoryStream())
                {
                    workspaceManager.SaveWorkspace("workspace", stream);
                    data = stream.ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            DefaultViewBuffer = data;
        }

        /// <summary>
        /// Captures the live arrangement and writes it to the per-user file, overwriting the
        /// previous one; errors are logged, not thrown.
        /// </summary>
        public void SaveLayout()
        {
            try
            {
                if (manager == null) return;

                var workspaceManager = WorkspaceManager.GetWorkspaceManager(manager) as WorkspaceManager;
                workspaceManager.CaptureWorkspace("workspace");
                workspaceManager.SaveWorkspace("workspace", GetLayoutPath());
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Joins the user's app-data folder with the fixed file name; RestoreLayout reads from the
        /// same path that SaveLayout writes to.
        /// </summary>
        private string GetLayoutPath()
        {
            return Path.Combine(Data.DataLayer.MainSDataLayer.GetUserAppDataPath(), customLayoutFile);
        }

        public void RestoreLayout()
        {
            try
            {
                if (manager == null) return;

                var layoutPath = GetLayoutPath();

                // With no saved file, the starting layout stays in place.
                if (!File.Exists(layoutPath))
                    return;

                var workspaceManager = WorkspaceManager.GetWorkspaceManager(manager) as WorkspaceManager;
                workspaceManager.LoadWorkspace("workspace", layoutPath);
                workspaceManager.ApplyWorkspace("workspace");
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Reapplies the snapshot taken on load and does nothing if that capture produced no data.
        /// The saved file is left as it is, so the user's layout comes back on the next load unless
        /// SaveLayout runs first.
        /// </summary>
        internal void ResetLayout()
        {
            try
            {
                if (DefaultViewBuffer == null || DefaultViewBuffer.Length == 0)
                    return;

                using (var ms = new MemoryStream(DefaultViewBuffer))
                {
                    var workspaceManager = WorkspaceManager.GetWorkspaceManager(manager) as WorkspaceManager;
                    workspaceManager.LoadWorkspace("workspace", ms);
                    workspaceManager.ApplyWorkspace("workspace");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
