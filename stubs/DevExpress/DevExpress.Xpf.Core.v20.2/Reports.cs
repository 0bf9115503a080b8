// Stand-in for DevExpress WPF Report Designer, its ribbon and document preview v20.2 (not served here): types and members the project uses; they do nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Utils.IoC;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Reports.UserDesigner.Native;
using DevExpress.Xpf.Reports.UserDesigner.XRDiagram;
using DevExpress.XtraReports.UI;

namespace DevExpress.Xpf.Reports.UserDesigner
{
    public enum ReportDesignerDocumentViewKind { Designer, Preview }
    public enum DockPanelVisibility { Visible, Hidden, Closed }

    public interface IReportDesignerUI { }
    public interface IReportProvider { XtraReport GetReport(); }

    public interface IReportStorage
    {
        bool CanCreateNew();
        XtraReport CreateNew();
        XtraReport CreateNewSubreport();
        bool CanOpen();
        string Open(IReportDesignerUI designer);
        XtraReport Load(string reportID, IReportSerializer designerReportSerializer);
        string Save(string reportID, IReportProvider reportProvider, bool saveAs, string reportTitle, IReportDesignerUI designer);
    }

    public class ReportDesignerDocument
    {
        public XtraReport Report { get; set; }
        public ReportDesignerDocumentViewKind ViewKind { get; set; }
        public object Preview { get; set; }
        public object PreviewReport { get; set; }
        public XtraReportDiagramItem ReportModel { get; set; }
        public XRDiagramControl Diagram { get; set; }
        /// <summary>
        /// Closes nothing here and raises no DocumentClosed.
        /// </summary>
        public void Close(bool closeOwnerWindow) { }
    }

    public class ReportDesignerDocumentEventArgs : EventArgs { public ReportDesignerDocument Document { get; set; } }
    public class ReportDesignerCommands { public ICommand OpenDocumentCommand { get; set; } }
    public class ReportGalleryOptions { public DockPanelVisibility Visibility { get; set; } }

    public class ReportDesigner : Control, IReportDesignerUI
    {
        public IReportStorage ReportStorage { get; set; }
        public ReportDesignerDocument ActiveDocument { get; set; }
        public ObservableCollection<ReportDesignerDocument> Documents { get; } = new ObservableCollection<ReportDesignerDocument>();
        public ReportDesignerCommands Commands { get; } = new ReportDesignerCommands();
        public bool ShowScriptsTab { get; set; }
        public ReportGalleryOptions ReportGalleryOptions { get; } = new ReportGalleryOptions();
        public DevExpress.DataAccess.Wizard.DataSourceWizardSettings DataSourceWizardSettings { get; } = new DevExpress.DataAccess.Wizard.DataSourceWizardSettings();
        public ObservableCollection<EntryBase> ServicesRegistry { get; } = new ObservableCollection<EntryBase>();
        public ObservableCollection<IControllerAction> RibbonCustomizationActions { get; } = new ObservableCollection<IControllerAction>();
        public event DependencyPropertyChangedEventHandler ActiveDocumentChanged;
        public event EventHandler<ReportDesignerDocumentEventArgs> DocumentClosed;
        /// <summary>
        /// Both do nothing here: no document is added to Documents, ActiveDocument stays as it was,
        /// initDocument is never called and no event is raised, unlike DevExpress, which opens the
        /// report in a new document.
        /// </summary>
        public void OpenDocument(XtraReport report, Action<ReportDesignerDocument> initDocument) { }
        public void NewDocument(XtraReport report, Action<ReportDesignerDocument> initDocument) { }
    }
}

namespace DevExpress.Xpf.Reports.UserDesigner.Native
{
    public interface IReportSerializer { }
    public interface IReportStorageTool { string GetErrorMessage(Exception exception); }
}

namespace DevExpress.Xpf.Reports.UserDesigner.Themes
{
    public enum ReportDesignerDialogThemeKeys { DataSourceWizardPageTemplateSelectProcedure, DataSourceWizardPageTemplateQuery }
    public class ReportDesignerDialogThemeKeysExtension { public ReportDesignerDialogThemeKeys ResourceKey { get; set; } }
    public class PropertyGridEditorThemeKeyExtension { public PropertyGridEditorThemeKeyExtension(string resourceKey) { } }
}

namespace DevExpress.Xpf.Reports.UserDesigner.XRDiagram
{
    public class XRComponentDiagramItemBase { }
    public class XRDiagramControl
    {
        /// <summary>
        /// The action is never invoked here, so changes made through the transaction never happen,
        /// unlike DevExpress, which runs it in a diagram transaction.
        /// </summary>
        public void Execute(Action<ITransaction> action) { }
        public void Execute(Action<ITransaction> action, TransactionContext context, TransactionWithContext parent) { }
    }
    public class XRDiagramRoot { public XRDiagramControl Diagram { get; set; } }
    public class XRModelFactory
    {
        public void MarkAsNew(object component) { }
        /// <summary>
        /// Always null here, and MarkAsNew does nothing.
        /// </summary>
        public XRComponentDiagramItemBase GetModel(object component) => null;
    }
    public class XtraReportDiagramItem : XRDiagramRoot { public XRModelFactory Factory { get; } = new XRModelFactory(); }
    public static class AddRemoveDiagramItemActions
    {
        public static void AddItem(ITransaction transaction, XRComponentDiagramItemBase item, XtraReportDiagramItem parent) { }
    }
}

namespace DevExpress.Xpf.Reports.Native { internal static class NamespaceAnchor { } }

namespace DevExpress.Xpf.Bars
{
    public interface IControllerAction { }
    public class RemoveAction : IControllerAction { public string ElementName { get; set; } }

    [ContentProperty("Element")]
    public class InsertAction : IControllerAction
    {
        public string ContainerName { get; set; }
        public int Index { get; set; }
        public object Element { get; set; }
    }

    [ContentProperty("Items")]
    public class ToolBarControl : Control { public Collection<object> Items { get; } = new Collection<object>(); }
}

namespace DevExpress.Xpf.Ribbon
{
    public enum RibbonHeaderVisibility { Visible, Collapsed }
    public enum RibbonQuickAccessToolbarShowMode { Default, Hide }
    public enum RibbonTitleBarVisibility { Auto, Visible, Collapsed }
    public class RibbonPageHeaderLinksControl : Control { }
}

namespace DevExpress.Xpf.Printing.PreviewControl.Bars
{
    public class PrintBarItem : BarButtonItem { }
    public class PrintDirectBarItem : BarButtonItem { }
}

namespace DevExpress.Xpf.Docking
{
    public enum ClosedPanelsBarVisibility { Default, Auto, Never }
    public class DocumentPanel : LayoutPanel { }
    public class DocumentGroup : LayoutGroup
    {
        public BaseLayoutItem SelectedItem { get; set; }
        public int SelectedTabIndex { get; set; }
        public event Base.SelectedItemChangedEventHandler SelectedItemChanged;
    }
}

namespace DevExpress.Xpf.Docking.Base
{
    public class ItemCancelEventArgs : RoutedEventArgs
    {
        public bool Cancel { get; set; }
        public BaseLayoutItem Item { get; set; }
    }
    public class DockItemDockingEventArgs : ItemCancelEventArgs { }
    public class DockItemActivatedEventArgs : RoutedEventArgs { }
}
