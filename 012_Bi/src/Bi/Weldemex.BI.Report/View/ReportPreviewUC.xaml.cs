/*
 * Embeds a DevExpress report designer that is used only as a preview surface. Each report from
 * MainWindowViewModel is opened as a designer document switched to Preview, and its
 * Data.Model.Report is stored in the XRControl Tag so that designer and dock events can map a
 * document back to it. Loaded1 subscribes to the view model's open, refresh, export, print and
 * close callbacks. Loaded2 trims the ribbon, blocks docking moves and opens an empty placeholder
 * document. Each active-document change pushes the selected report to the view model and enables
 * or disables ribbon groups through BtnEnabled.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Printing.PreviewControl.Bars;
using DevExpress.Xpf.Reports.UserDesigner;
using DevExpress.XtraReports.UI;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Report.Model;
using Weldemex.BI.Report.ViewModel;
using Weldemex.BI.UserControls;
using System.ComponentModel;
using Weldemex.BI.Framework.Extensions;

namespace Weldemex.BI.Report.View
{
	/// <summary>
	/// Interaction logic for ReportPreviewUC.xaml
	/// </summary>
	public partial class ReportPreviewUC : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Filled from DataContext in Loaded2 and null before then, so the handlers check it before
		/// use.
		/// </summary>
		private MainWindowViewModel mainViewModel = null;
		#region ReportPreview
		DocumentPreviewControl documentPreviewControl = null;
		/// <summary>
		/// Announced by hand through PropertyChanged in SetButtons; it is true only while a
		/// Data.Model.Report is selected.
		/// </summary>
		public bool BtnEnabled { get; set; }
		private void OpenReportHandler(Data.Model.Report report)
		{
			var xrControl = report.Document as XRControl;
			// The Tag is the only link from a designer document back to its model report;
			// ActiveDocumentChanged, DocumentClosed and Dock_DockItemActivating all read it
			// through Report.Tag.
			xrControl.Tag = report;
			designerControl.OpenDocument(report.Document, (obj) =>
			{
				obj.ViewKind = ReportDesignerDocumentViewKind.Preview;
			});
		}
		private void DesignerControl_ActiveDocumentChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// An untagged document, such as the placeholder, yields null here, which clears
			// SelectedReport and disables the buttons.
			if (mainViewModel != null)
				mainViewModel.SelectedReport = designerControl.ActiveDocument?.Report.Tag as Data.Model.Report;
			// When no document remains open, a fresh empty XtraReport is opened so the designer
			// always shows something.
			if (designerControl.ActiveDocument == null)
				designerControl.OpenDocument(new XtraReport(), (obj) =>
				{
					obj.ViewKind = ReportDesignerDocumentViewKind.Preview;
				});
			SetButtons(mainViewModel?.SelectedReport);

		}

		private void SetButtons(Data.Model.Report selectedReport)
		{
			BtnEnabled = selectedReport != null;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BtnEnabled"));
			// Ribbon
			var RC = GetChildOfType<RibbonControl>(this);
			// Finds the preview page by fixed positions, category 9 and page 4, the same indices
			// Loaded2 uses; groups are then matched by their captions.
			RibbonPage page1 = RC.ActualCategories[9].ActualPages[4];
			foreach (var group in page1.Groups)
			{
				if (group.Caption == "Nawigacja")
				{
					group.IsEnabled = BtnEnabled;
				}
				if (group.Caption == "Widok")
					group.IsEnabled = BtnEnabled;
			}

		}

		public ReportPreviewUC()
		{
			InitializeComponent();
			// Two Loaded handlers are used. Loaded1 removes itself on its first run. Loaded2
			// removes itself only after a RibbonPageHeaderLinksControl is found, so it can run
			// again on later loads.
			this.Loaded += ReportDesignerView_Loaded1;
			this.Loaded += ReportDesignerView_Loaded2;

			designerControl.ActiveDocumentChanged += DesignerControl_ActiveDocumentChanged;
			designerControl.DocumentClosed += DesignerControl_DocumentClosed;
			designerControl.ReportStorage = new ReportStorage();
			if (designerControl.ActiveDocument != null)
				designerControl.ActiveDocument.ViewKind = DevExpress.Xpf.Reports.UserDesigner.ReportDesignerDocumentViewKind.Preview;
		}

		private void DesignerControl_DocumentClosed(object sender, ReportDesignerDocumentEventArgs e)
		{
			if (mainViewModel != null)
			{
				// Only tagged documents are passed to CloseReport; closing the placeholder is
				// ignored.
				if (e.Document?.Report?.Tag is Data.Model.Report report)
					mainViewModel.CloseReport(report);
			}
		}

		private void ReportDesignerView_Loaded2(object sender, RoutedEventArgs e)
		{
			var RC = GetChildOfType<RibbonControl>(this);
			// If the ribbon is not in the visual tree yet, the handler stays subscribed and
			// retries on the next Loaded.
			if (RC == null)
				return;

			RC.ShowApplicationButton = false;
			RC.ToolbarShowCustomizationButton = false;
			RC.RibbonHeaderVisibility = RibbonHeaderVisibility.Collapsed;
			RC.ToolbarShowMode = RibbonQuickAccessToolbarShowMode.Hide;
			RC.RibbonTitleBarVisibility = RibbonTitleBarVisibility.Collapsed;
			RC.AllowCustomization = false;

			mainViewModel = this.DataContext as MainWindowViewModel;

			var BRC = GetChildOfType<RibbonPageHeaderLinksControl>(this);
			if (BRC != null)
			{
				this.Loaded -= ReportDesignerView_Loaded2;
				BRC.Name = "BiRibbonPageHeaderLinksControl";
				// The second assignment replaces the first, so the control ends up named BiRibbon.
				BRC.Name = "BiRibbon";
			}
			RibbonPage page = RC.ActualCategories[9].ActualPages[4];
			foreach (var group in page.Groups)
			{
				// Hides every "Plik" group except one whose Tag is also "Plik". It also hides the
				// print and direct-print items and the whole "Eksport" group.
				if (group.Caption == "Plik" && group.Tag?.ToString() != "Plik")
					group.IsVisible = false;
				if (group.Caption == "Drukuj")
				{
					foreach (var b in group.Items)
					{
						if (
							b is PrintBarItem ||
							b is PrintDirectBarItem
						)
							(b as BarButtonItem).IsVisible = false;
					}
				}
				if (group.Caption == "Eksport")
					group.IsVisible = false;
			}
			//Dock
			documentPreviewControl = GetChildOfType<DocumentPreviewControl>(this);
			var dock = GetChildOfType<DockLayoutManager>(this);
			// Starting a dock or docking a dock item is always cancelled, so the panels cannot be
			// rearranged.
			dock.DockItemStartDocking += Dock_DockItemStartDocking;
			dock.DockItemDocking += Dock_DockItemDocking;
			dock.DockItemClosing += Dock_DockItemClosing;
			dock.DockItemActivating += Dock_DockItemActivating;
			dock.DockItemActivated += Dock_DockItemActivated;
			dock.ClosedPanelsBarVisibility = ClosedPanelsBarVisibility.Never;

			// Opens the empty placeholder. Loaded1 runs before this handler because it was
			// subscribed first, so it defers its report opens through the dispatcher, which lets
			// them land after this document.
			designerControl.OpenDocument(new XtraReport(), (obj) =>
			{
				obj.ViewKind = ReportDesignerDocumentViewKind.Preview;
			});
			(dock as Control).PreviewMouseDoubleClick += Dock_PreviewMouseDoubleClick;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void Dock_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Swallows double-clicks on the dock while no report is selected.
			if (DataContext is MainWindowViewModel)
			{
				if ((DataContext as MainWindowViewModel).SelectedReport == null)
					e.Handled = true;
			}


		}

		private void Dock_DockItemDocking(object sender, DockItemDockingEventArgs e)
		{
			e.Cancel = true;
		}

		private void Dock_DockItemStartDocking(object sender, ItemCancelEventArgs e)
		{
			e.Cancel = true;
		}


		private void Dock_DockItemActivated(object sender, DockItemActivatedEventArgs ea)
		{

		}

		private void Dock_DockItemActivating(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
		{
			// The item's DataContext is searched for a Document property by reflection; if the
			// type, the property or a ReportDesignerDocument value is missing, the handler returns
			// without change.
			var type = e.Item.DataContext?.GetType();
			if (type == null)
				return;

			var documentProperty = type.GetProperty("Document");
			if (documentProperty == null)
				return;
			var document = documentProperty.GetValue(e.Item.DataContext) as ReportDesignerDocument;
			if (document == null)
				return;

			// A tagged report gets a caption binding. Any other document, such as the placeholder,
			// has its panel and content hidden and cannot be closed.
			if (document.Report.Tag is Data.Model.Report report)
			{
				// Binds the tab caption one way to the report's Name only once, so renaming the
				// report updates the tab; an existing binding is kept.
				var binding = BindingOperations.GetBinding(e.Item as DocumentPanel, BaseLayoutItem.CaptionProperty);
				if (binding == null)
					BindingOperations.SetBinding(e.Item as DocumentPanel, BaseLayoutItem.CaptionProperty
						, new Binding() { Source = (document.Report.Tag as Data.Model.Report), Mode = BindingMode.OneWay, Path = new PropertyPath("Name"), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged }
						);
			}
			else
			{
				((((e.Item as DocumentPanel)).Content) as FrameworkElement).Visibility = Visibility.Hidden;
				(((e.Item as DocumentPanel)) as BaseLayoutItem).AllowClose = false;
				((e.Item as DocumentPanel) as UIElement).Visibility = Visibility.Hidden;
			}
		}

		private void Dock_DockItemClosing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
		{

		}

		private void ReportDesignerView_Loaded1(object sender, RoutedEventArgs e)
		{
			// Unsubscribing first ensures the view model callbacks are attached only once.
			this.Loaded -= ReportDesignerView_Loaded1;
			if (
				this.DataContext is MainWindowViewModel vm
			)
			{
				// The loop below works on a ToList copy of vm.Reports and queues one open per
				// report.
				vm.OpenReportHandler += OpenReportHandler;
				vm.RefreshReportHandler += MainWindowViewModel_RefreshReportHandler;
				vm.ExportReportHandler += MainWindowViewModel_ExportReportHandler;
				vm.PrintReportHandler += MainWindowViewModel_PrintReportHandler;
				vm.CloseHandler += Close;
				// raporty otwarte przed pokazaniem zakładki (po dokumencie pustym z Loaded2)
				foreach (var report in vm.Reports.ToList())
					Dispatcher.BeginInvoke(new Action(() => OpenReportHandler(report)));
			}
		}

		/// <summary>
		/// Prints whatever document is active in the preview.
		/// </summary>
		private void MainWindowViewModel_PrintReportHandler()
		{
			(designerControl.ActiveDocument.Preview as DocumentPreviewControl).Print();
		}

		private void Close()
		{
			// A copy is taken with ToList because each close raises DocumentClosed, which calls
			// CloseReport and changes Documents while the loop runs. Untagged documents are left
			// open.
			foreach (var item in designerControl.Documents.Where(x => x.Report.Tag is Data.Model.Report).ToList())
			{
				item.Close(closeOwnerWindow: true);
			}
		}

		private void MainWindowViewModel_ExportReportHandler(Data.Model.Report obj, string type)
		{

			try
			{
				// Exports the active document's preview report under the model report's name; any
				// exception is shown in ErrorInfoView and not rethrown.
				var reportToExport = designerControl.ActiveDocument.PreviewReport as XtraReport;
				ExportDocumentService.ExportReport(reportToExport, obj.Name, type);
			}
			catch (Exception ex)
			{
				ErrorInfoView.Show(ex);
			}
		}

		private void MainWindowViewModel_RefreshReportHandler(Data.Model.Report obj)
		{
			try
			{
				// Fetches the stored report by id and loads its XML layout bytes into the active
				// preview report. It then resolves data source ids and rebuilds the document. A
				// missing report raises an SmException, which ErrorInfoView displays.
				var report = DataService.GetReportWithData(obj.Id);
				if (report == null)
					throw new Framework.SmException("Raport nie istnieje.");
				using (var str = new MemoryStream(report?.ReportData.Data))
				{
					(designerControl.ActiveDocument.PreviewReport as XtraReport).LoadLayoutFromXml(str, false);

				}
				(designerControl.ActiveDocument.PreviewReport as XtraReport).ResolveDataSourceIdsEnviroment();
				(designerControl.ActiveDocument.PreviewReport as XtraReport).CreateDocument(true);
			}
			catch (Exception ex)
			{
				ErrorInfoView.Show(ex);
			}
		}

		#endregion
		/// <summary>
		/// Depth-first search over visual children. Each child is tested before its own subtree,
		/// and the first match in that order is returned, or null if none matches or depObj is
		/// null. SmReportDesigner uses it as well.
		/// </summary>
		public static T GetChildOfType<T>(DependencyObject depObj)
			where T : DependencyObject
		{
			if (depObj == null)
				return null;

			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
			{
				var child = VisualTreeHelper.GetChild(depObj, i);

				var result = (child as T) ?? GetChildOfType<T>(child);
				if (result != null)
					return result;
			}
			return null;
		}

		/// <summary>
		/// Delegates printing to the view model and does nothing if the DataContext is not a
		/// MainWindowViewModel.
		/// </summary>
		private void BarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
		{
			(DataContext as MainWindowViewModel)?.Print();

		}

		/// <summary>
		/// Runs once per group and copies this control's DataContext onto the group, so the group
		/// sees the same view model.
		/// </summary>
		private void RibbonPageGroup_Loaded(object sender, RoutedEventArgs e)
		{
			(sender as RibbonPageGroup).Loaded -= RibbonPageGroup_Loaded;
			(sender as RibbonPageGroup).DataContext = this.DataContext;
		}
	}





}
