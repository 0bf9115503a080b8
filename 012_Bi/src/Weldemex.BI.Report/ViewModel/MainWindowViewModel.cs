/*
 * View model for the reports module window. It holds the open reports and the selected one.
 * Commands show dialogs such as open, new, the data source wizard, the designer, share and
 * properties. On their result it loads the report through DataService and adds it to Reports.
 * Print, refresh and export are only raised as events for the view to handle. A modal
 * ReportDesignerView reports the saved record through ReportId, where a positive value triggers
 * opening or refreshing. Renames from DataService are mirrored into open reports, and Close
 * disposes them before calling the host's close callback.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Printing;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Data.View;
using Weldemex.BI.Data.View.Dialog;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using Weldemex.BI.UserControls.Helper;
using Weldemex.BI.UserControls.Project;
using Weldemex.BI.UserControls.Project.Model;
using Weldemex.BI.UserControls.UserControl;
using Weldemex.BI.UserControls.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Weldemex.BI.Report.ViewModel
{
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Close callback from the host, invoked by Close both with and without open reports.
        /// </summary>
        private readonly Action closeModule;
        /// <summary>
        /// These events are raised for the view, which displays, refreshes, prints and exports the
        /// reports.
        /// </summary>
        public event Action<Data.Model.Report> OpenReportHandler;
        public event Action<Data.Model.Report> RefreshReportHandler;

        public event Action PrintReportHandler;

        public event Action<Data.Model.Report, string> ExportReportHandler;

        public event Action CloseHandler;

        public Data.Model.Report SelectedReport { get { return GetProperty(() => SelectedReport); } set { SetProperty(() => SelectedReport, value); } }

        public DocumentGroup Group { get; }
        public MainWindowViewModel(Action close, DocumentGroup group)
        {
            DataService.ChangeReportName += DbContext_ChangeReportName;
            Group = group;
            closeModule = close;
        }

        private void DbContext_ChangeReportName(int id, string name)
        {          
            // Every open copy with that id is renamed, because OpenReport adds a report without
            // checking whether it is already open.
            var r = Reports.Where(x => x.Id == id);
            foreach (var e in r)            
                e.Name = name;            
        }

        public ObservableCollection<Data.Model.Report> Reports { get; set; } = new ObservableCollection<Data.Model.Report>();

        [Command]
        public void Share()
        {            
            var wnd = new ShareView(DocumentType.Report, SelectedReport.Id);
            wnd.ShowDialog();            
        }


        public bool CanShare() =>
                SelectedReport != null && PermissionService.CanShare(SelectedReport, DocumentType.Report);

        [Command]
        public void NewDataSource()
        {
            try
            {
                var view = new WizzardView() { WindowStartupLocation = WindowStartupLocation.CenterScreen };
                view.ShowDialog();
                // The designer opens only for a confirmed wizard that produced a data source.
                if (view.DataSourceViewModel.DialogResult && view.DataSourceViewModel.DataSource != null)
                {
                    NewReportWithDataSource(view.DataSourceViewModel.DataSource);
                }
            }
            catch (NotSelectedTableException)
            {
                return;
            }
            catch (Exception e)
            {
                ErrorInfoView.Show(e);
            }

        }
        private void NewReportWithDataSource(DataSource dataSource)
        {
            // The designer is modal, so ReportId is read after it closes. A value of 0 means
            // nothing was saved and no report opens.
            var designer = new View.ReportDesignerView(dataSource);
            designer.ShowDialog();
            if (designer.ReportId > 0)
            {
                OpenReport(designer.ReportId);
            }
        }


        public bool CanNewDataSource() => PermissionService.CanCreateNewReport();

        [Command]
        public void EditDataSource()
        {
            try
            {
                var spwnd = new SelectDataSourceWindow();
                spwnd.Owner = OwnerWindow.Current;
                spwnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                var re = spwnd.ShowDialog();
                if (re == true)
                {
                    NewReportWithDataSource(spwnd.SelectedDataSource);
                }
            }
            catch (NotSelectedTableException)
            {
                return;
            }
            catch (Exception e)
            {
                ErrorInfoView.Show(e);
            }
        }

        public bool CanEditDataSource() => PermissionService.CanCreateNewReport();

        [Command]
        public void Print()
        {
            PrintReportHandler?.Invoke();
        }

        public bool CanPrint() => SelectedReport != null;

        [Command]
        public void Close()
        {
            // With no open reports the module closes without asking.
            if (Reports.Count == 0)
            {
                closeModule?.Invoke();
                return;
            }
            var result = QuestionView.Show("Czy chcesz zamknąć moduł raportów? Wszystkie nie zapisane zmiany zostaną utracone.");
            if (result == true)
            {
                try
                {
                    // The view is notified before the reports are disposed. Any failure during
                    // cleanup is logged, and the module still closes.
                    CloseHandler?.Invoke();
                    if (Reports != null)
                    {
                        foreach (var e in Reports)                        
                            e.Dispose();                        
                    }
                    Reports?.Clear();
                    SelectedReport = null;
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
                closeModule?.Invoke();
            }
        }

        public void OpenReport(int reportId)
        {
            // Loading, adding and selecting all run inside the waiting indicator, and a failure
            // goes to the error delegate instead of reaching the caller.
            ShowWaitingRings.Show(() =>
                    {
                        var report = DataService.GetReportWithData(reportId);
                        Reports.Add(report);
                        SelectedReport = report;
                        OpenReportHandler?.Invoke(report);
                    }, ex =>
                    {
                        ErrorInfoView.Show(ex);
                    });

        }

        [Command]
        public void ExportFake()
        {
        }
        public bool CanExportFake()
        {
            return SelectedReport != null;
        }

        [Command]
        public void Open()
        {
            try
            {
                var dialog = new OpenDocumentView(DocumentType.Report) { Owner = OwnerWindow.Current, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                // These handlers let the open dialog preview or export a report without adding it
                // to Reports.
                dialog.ViewModel.DocumentPreview += View_DocumentPreview;
                dialog.ViewModel.ExportDocument += View_ExportDocument;
                dialog.ShowDialog();
                // A report is opened only when the dialog returns a confirmed result.
                if (dialog.DialogResult == true)
                    OpenReport(dialog.ViewModel.SelectedDocument.Id);
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        private void View_DocumentPreview(Data.Model.SmEntity obj)
        {
            var report = DataService.GetReportWithData(obj.Id);
            // The report is fetched from the database again on each preview.
            PrintHelper.ShowPrintPreview(null, report.Document);
        }

        private void View_ExportDocument(Data.Model.SmEntity arg1, string format)
        {
            try
            {
                var rep = DataService.GetReportWithData(arg1.Id);
                var doc = rep.Document;
                ExportDocumentService.ExportReport(doc, rep.Name, format);
            }
            catch (Exception e)
            {
                ErrorInfoView.Show(e);
            }
        }

        [Command]
        public void NewReport()
        {
            try
            {
                View.ReportDesignerView designer = new View.ReportDesignerView();
                designer.ShowDialog();
                if (designer.ReportId > 0) OpenReport(designer.ReportId);
            }
            catch (Exception e)
            {
                ErrorInfoView.Show(e);
            }
        }

        public bool CanNewReport() => PermissionService.CanCreateNewReport();

        [Command]
        public void Refresh()
        {
            RefreshReportHandler?.Invoke(SelectedReport);
        }

        public bool CanRefresh() => SelectedReport != null;

        [Command]
        public void Export(string type)
        {
            ExportReportHandler?.Invoke(SelectedReport, type);
        }
        public bool CanExport(string type) => SelectedReport != null && type != null;

        [Command]
        public void Edit()
        {
            // Once the window has loaded, the designer runs its open-document command, so the
            // selected report is loaded into it at start.
            View.ReportDesignerView designer = new View.ReportDesignerView(SelectedReport);
            designer.Loaded += (sender, e) =>
            {
                designer.designerControl.Commands.OpenDocumentCommand.Execute(null);
            };
            designer.ShowDialog();
            if (designer.ReportId > 0)
            {
                // The same id means the open report was saved, so it is reloaded and updated in
                // place. SelectedReport is set to null and back so bindings see a change, then the
                // view refreshes it. Another id comes from Save As, for example editing 7 and
                // saving as 12 opens report 12 as a new entry and leaves 7 unchanged.
                if (designer.ReportId == SelectedReport.Id)
                {
                    var sel = DataService.GetReportWithData(SelectedReport.Id);
                    SelectedReport.Update(sel);
                    var rep = SelectedReport;
                    SelectedReport = null;
                    SelectedReport = rep;
                    RefreshReportHandler?.Invoke(SelectedReport);
                }
                else OpenReport(designer.ReportId);
            }
        }

        public bool EditPermission(Data.Model.Report SelectedReport)
        {
            return DataPermissionService.CanSave(SelectedReport);
        }

        [Command]
        public bool CanEdit() => SelectedReport != null && EditPermission(SelectedReport);

        [Command]
        public bool CanProperties() => SelectedReport != null;

        [Command]
        public void Properties()
        {
            var view = new ReportPropertyView(SelectedReport, DocumentType.Report);
            view.ShowDialog();            
        }
     

        public void CloseReport(Data.Model.Report r)
        {
            if (r == null) return;
            // The report is only removed from the collection and is not disposed here.
            Reports.Remove(r);
        }
    }
}
