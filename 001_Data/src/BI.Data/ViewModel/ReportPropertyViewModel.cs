/*
 * Backs the properties dialog of a report-like entity. It fills a ReportHistory with name, dates,
 * authors and description, loads the catalogs assigned to the element, and sets EditMode and
 * ViewMode as opposites from the entity's Edit flag. The OK commands only invoke the close actions
 * supplied by the view. ShowHistory opens a modification window that receives this same view
 * model. SaveDescription writes the edited description back, but only for analyses.
 */
namespace Weldemex.BI.Data.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using Weldemex.BI.Data.Model;
    using Weldemex.BI.Data.Service;
    using Weldemex.BI.Data.View;
    using DevExpress.Mvvm;

    public class ReportPropertyViewModel : ViewModelBase
    {
        public int reportId;
        public SmEntity analysis;
        private readonly DocumentType documentType;

        public ReportHistory History
        {
            get => GetProperty(() => History);
            set => SetProperty(() => History, value);
        }

        public string WindowTitle
        {
            get => GetProperty(() => WindowTitle);
            set => SetProperty(() => WindowTitle, value);
        }

        public bool EditMode
        {
            get => GetProperty(() => EditMode);
            set => SetProperty(() => EditMode, value);
        }

        public bool ViewMode
        {
            get => GetProperty(() => ViewMode);
            set => SetProperty(() => ViewMode, value);
        }

        public ObservableCollection<Catalog> Catalogs
        {
            get => GetProperty(() => Catalogs);
            set => SetProperty(() => Catalogs, value);
        }

        public ICommand OkCommand { get; set; }

        public ICommand OkModifictaionCommand { get; set; }

        public ICommand ShowHistoryCommand { get; set; }

        public Action CloseAction { get; set; }

        public Action CloseModificationAction { get; set; }

        /// <summary>
        /// A null report gives reportId 0, keeps the author passed in, leaves the description null
        /// and opens in view mode. A non-null report overrides the author with its own AuthorName.
        /// </summary>
        public ReportPropertyViewModel(SmEntity report, string author, DocumentType documentType)
        {
            analysis = report;
            this.documentType = documentType;
            this.reportId = report?.Id ?? 0;
            History = new ReportHistory();

            OkCommand = new DelegateCommand<object>(Ok);
            OkModifictaionCommand = new DelegateCommand<object>(OkModifictaion);
            ShowHistoryCommand = new DelegateCommand<object>(ShowHistory);
            History.Author = author;
            History.Description = analysis?.Description;
            // Catalogs are fetched with reportId, so a null report asks for element 0.
            Catalogs = GetCatalogs();

            if (report != null)
            {
                History.Name = report.Name;
                History.Id = report.Id;
                // Dates are turned into text with the current culture's default format.
                History.LastModificationDate = report.ModificationDate.ToString();
                History.LastModifiedBy = report.ModificationAuthorName;
                History.CreationDate = report.CreateDate.ToString();
                History.Author = report.AuthorName;
                History.Description = report.Description;
                this.EditMode = report.Edit;
                this.ViewMode = !report.Edit;
            }
            else
            {
                this.EditMode = false;
                this.ViewMode = true;
            }
        }

        /// <summary>
        /// Returns true exactly when an entity was passed to the constructor.
        /// </summary>
        private bool ReportExist(object arg)
        {
            if (analysis == null)
                return false;
            else
                return true;
        }

        private void OkModifictaion(object obj)
        {
            this.CloseModificationAction?.Invoke();
        }
        private void ShowHistory(object obj)
        {
            // The title is set before the window opens because that window receives this view
            // model; for example, the name Sales gives "Sales - historia modyfikacji".
            WindowTitle = string.Format("{0} - historia modyfikacji", History.Name);
            ReportModificationView reportModificationView = new ReportModificationView(this);
            reportModificationView.Show();
        }

        private void Ok(object obj)
        {
            this.CloseAction?.Invoke();
        }

        private ObservableCollection<Catalog> GetCatalogs()
        {
            return CatalogService.GetCatalogsForElement(documentType, reportId);
        }

        public void SaveDescription()
        {
            // Other document types leave the description unsaved.
            if (documentType == DocumentType.Analysis)
                DataService.SetAnalysisDescription(reportId, History.Description);
        }
    }
}
