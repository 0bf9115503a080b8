// Stand-in for DevExpress WPF Docking and workspace layouts v20.2 (not served here): types and members the project uses; they do nothing.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Docking.Base;

namespace DevExpress.Xpf.Docking
{
    public class BaseLayoutItem : ContentControl
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(object), typeof(BaseLayoutItem));
        public object Caption { get => GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public bool IsClosed => Closed;
        public bool AllowClose { get; set; } = true;
        public bool Closed { get; set; }
        public object ControlBoxContent { get; set; }
    }

    public class LayoutPanel : BaseLayoutItem { public bool ShowCaption { get; set; } = true; public bool ShowPinButton { get; set; } = true; }

    [ContentProperty("Items")]
    public class LayoutGroup : BaseLayoutItem
    {
        public Orientation Orientation { get; set; }
        public Collection<BaseLayoutItem> Items { get; } = new Collection<BaseLayoutItem>();
        public void Add(BaseLayoutItem item) => Items.Add(item);
        public bool Remove(BaseLayoutItem item) => Items.Remove(item);
    }

    public interface IDockController
    {
        bool Close(BaseLayoutItem item);
        bool Restore(BaseLayoutItem item);
        bool Activate(BaseLayoutItem item);
    }

    [ContentProperty("LayoutRoot")]
    public class DockLayoutManager : Control
    {
        public LayoutGroup LayoutRoot { get; set; }
        public IDockController DockController { get; } = new Controller();
        public ClosedPanelsBarVisibility ClosedPanelsBarVisibility { get; set; }
        public BaseLayoutItem ActiveDockItem { get; set; }
        public event EventHandler<ItemCancelEventArgs> DockItemStartDocking, DockItemClosing, DockItemActivating, LayoutItemActivating;
        public event EventHandler<DockItemDockingEventArgs> DockItemDocking;
        public event EventHandler<DockItemClosedEventArgs> DockItemClosed;
        public event EventHandler<ItemEventArgs> DockItemRestored;
        public event EventHandler<DockItemActivatedEventArgs> DockItemActivated;
        /// <summary>
        /// Activation, updates and layout saving or restoring do nothing in this stub, and none of
        /// the events above is raised, unlike DevExpress, where they act on and report changes to
        /// the dock layout.
        /// </summary>
        public void Activate(BaseLayoutItem item) { }
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void SaveLayoutToXml(string path) { }
        public void RestoreLayoutFromXml(string path) { }
        public void SaveLayoutToStream(Stream stream) { }
        public void RestoreLayoutFromStream(Stream stream) { }

        class Controller : IDockController
        {
            public bool Close(BaseLayoutItem item) => item.Closed = true;
            public bool Restore(BaseLayoutItem item) => !(item.Closed = false);
            /// <summary>
            /// Close and Restore only flip the Closed flag in this stub, and Activate always
            /// returns false, unlike DevExpress, where the controller moves and activates panels in
            /// the layout.
            /// </summary>
            public bool Activate(BaseLayoutItem item) => false;
        }
    }
}

namespace DevExpress.Xpf.Core
{
    public interface IWorkspaceManager { }

    public class WorkspaceManager : IWorkspaceManager
    {
        public static IWorkspaceManager GetWorkspaceManager(DependencyObject target) => new WorkspaceManager();
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(WorkspaceManager));
        public static bool GetIsEnabled(DependencyObject d) => (bool)d.GetValue(IsEnabledProperty);
        public static void SetIsEnabled(DependencyObject d, bool value) => d.SetValue(IsEnabledProperty, value);
        public void CaptureWorkspace(string name) { }
        public void ApplyWorkspace(string name) { }
        public void SaveWorkspace(string name, object target) { }
        /// <summary>
        /// CaptureWorkspace, ApplyWorkspace and SaveWorkspace do nothing and LoadWorkspace always
        /// returns false in this stub, unlike DevExpress, where workspaces are captured, applied,
        /// saved and loaded.
        /// </summary>
        public bool LoadWorkspace(string name, object source) => false;
    }
}
