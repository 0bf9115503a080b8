/*
 * Drives a dialog for picking, opening and managing documents of one DocumentType (analyses,
 * reports or spreadsheets) next to a list of catalogs that filter them. The constructor loads
 * every document of that type once into allDocuments and then builds the catalog list. Choosing a
 * catalog through SelectedCatalog rebuilds CustomItemSource from that cached list, filtered by the
 * catalog's element ids. The current document selection is read directly from whichever of the two
 * passed-in grids is visible, and every command and its CanX check use that selection. Commands
 * write changes through DataService, CatalogService or ApplicationDbContext and then adjust the
 * local collections instead of reloading them.
 */
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Grid;

using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Data.View;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using Weldemex.BI.UserControls.View;

using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;

namespace Weldemex.BI.Data.ViewModel
{
    public class OpenDocumentViewModel : DevExpress.Mvvm.ViewModelBase
    {
        /// <summary>
        /// The card grid wins when it is visible, otherwise the list grid is used; if neither is
        /// visible the result is null. The Cast requires every selected row to be an SmEntity.
        /// </summary>
        public List<SmEntity> SelectedDocuments => DXDataGridCard.Visibility == Visibility.Visible ? DXDataGridCard.SelectedItems.Cast<SmEntity>().ToList() : (DXDataGrid.Visibility == Visibility.Visible ? DXDataGrid.SelectedItems.Cast<SmEntity>().ToList() : null);
        /// <summary>
        /// Uses the same visibility rule as SelectedDocuments but returns the single focused item;
        /// a row that is not an SmEntity yields null through the as cast.
        /// </summary>
        public SmEntity SelectedDocument => (DXDataGridCard.Visibility == Visibility.Visible) ? DXDataGridCard.SelectedItem as SmEntity : ((DXDataGrid.Visibility == Visibility.Visible) ? DXDataGrid.SelectedItem as SmEntity : null);


        /// <summary>
        /// The grids show this collection. Catalog changes replace it with a new instance rather
        /// than editing it in place, so each switch raises one property change.
        /// </summary>
        public ObservableCollection<SmEntity> CustomItemSource
        {
            get { return GetProperty(() => CustomItemSource); }
            set { SetProperty(() => CustomItemSource, value); }
        }
        public Catalog SelectedCatalog
        {
            get
            {
                return GetProperty(() => SelectedCatalog);
            }
            set
            {
                // The old value is captured before SetProperty so the check below can tell a real
                // change from a reassignment of the same catalog, which skips the reload.
                var old = SelectedCatalog;
                SetProperty(() => SelectedCatalog, value);
                if (old != value)
                {
                    RefreshDocuments();
                }
            }
        }
        private void RefreshDocuments()
        {
            // A null selection falls back to id 0, which GetReportsFromGroup treats as the
            // all-documents catalog.
            CustomItemSource = new ObservableCollection<SmEntity>(GetReportsFromGroup(SelectedCatalog?.Id ?? 0));
        }
        /// <summary>
        /// Set once in the constructor; it picks the DataService loader and the permission, rename
        /// and delete branches used everywhere below.
        /// </summary>
        public readonly DocumentType documentType;
        public ObservableCollection<Catalog> Catalogs
        {
            get { return GetProperty(() => Catalogs); }
            set { SetProperty(() => Catalogs, value); }
        }

        /// <summary>
        /// Callback supplied by the hosting window; Open passes true to it.
        /// </summary>
        private readonly System.Action<bool> Close;
        public GridControl DXDataGrid { get; }
        public GridControl DXDataGridCard { get; }

        public OpenDocumentViewModel(DocumentType documentType, System.Action<bool> Close, GridControl DXDataGrid, GridControl DXDataGridCard)
        {
            this.DXDataGrid = DXDataGrid;
            this.DXDataGridCard = DXDataGridCard;
            this.documentType = documentType;
            // allDocuments must be filled before GetReportsFromGroup and RefreshList run, because
            // both read it. GetDocuments returns null for an unlisted DocumentType, and Cast on
            // null throws.
            allDocuments = GetDocuments().Cast<SmEntity>().ToList();
            CustomItemSource = new ObservableCollection<SmEntity>(GetReportsFromGroup());
            // RefreshList ends by selecting the synthetic id 0 catalog. SelectedCatalog was null
            // until now, so the setter counts this as a change and loads CustomItemSource again
            // from allDocuments.
            RefreshList();
            this.Close = Close;
        }

        [Command]
        public void Pin()
        {
            try
            {
                var report = SelectedDocument;
                using (var context = ApplicationDbContext.GetInstance())
                {
                    // The pin row is keyed by the selected document's Id, the document type and
                    // the current user id; UnPin looks it up by the same three values.
                    context.UserMenu.Add(new UserMenuElement()
                    {
                        ElementId = report.Id,
                        Type = documentType,
                        UserId = PermissionService.CurentUserId
                    });
                    context.SaveChanges();
                }
                // Runs only after SaveChanges succeeds; any exception is logged and the menu is
                // not refreshed.
                RaiseRefreshMenu();
            }
            catch (System.Exception c)
            {
                Log.Error(c);
            }
        }

        public bool CanPin()
        {
            return SelectedDocument != null;
        }

        [Command]
        public void UnPin()
        {
            try
            {
                var entity = SelectedDocument;

                using (var context = ApplicationDbContext.GetInstance())
                {
                    var menuItem = context.UserMenu.FirstOrDefault(x => x.ElementId == entity.Id && x.Type == documentType && x.UserId == PermissionService.CurentUserId);
                    // When no matching pin exists the method returns here, so the menu refresh
                    // below is skipped.
                    if (menuItem == null) return;

                    context.UserMenu.Remove(menuItem);
                    context.SaveChanges();
                }
                RaiseRefreshMenu();
            }
            catch (System.Exception c)
            {
                Log.Error(c);
            }
        }

        public bool CanUnPin()
        {
            return SelectedDocument != null;
        }

        public void RaiseRefreshMenu()
        {
            DataService.RaiseRefreshMenu();
        }

        /// <summary>
        /// Export raises this with the selected document and the format string, and the subscriber
        /// does the actual export.
        /// </summary>
        public event System.Action<SmEntity, string> ExportDocument;
        public event System.Action<SmEntity> DocumentPreview;

        [Command]
        public void Preview()
        {
            try
            {
                // CanPreview requires a subscriber, so the command stays disabled while no handler
                // is attached.
                DocumentPreview.Invoke(SelectedDocument);
            }
            catch (System.Exception c)
            {
                ErrorInfoView.Show(c);
            }
        }

        public bool CanPreview()
        {
            return SelectedDocument != null && DocumentPreview != null;
        }

        [Command]
        public void Open()
        {
            // The view model does nothing else on open; the chosen document remains readable
            // through SelectedDocument and SelectedDocuments.
            Close.Invoke(true);
        }

        public bool CanOpen()
        {
            return SelectedDocument != null;
        }

        [Command]
        public void Share()
        {
            var v = new ShareView(documentType, SelectedDocument.Id);
            v.ShowDialog();
        }
        public bool CanShare()
        {
            return SelectedDocument != null && PermissionService.CanShare(SelectedDocument, documentType);
        }

        [Command]
        public void EditCatalogs()
        {
            var v = new CatalogElementView(documentType, SelectedDocument.Id, SelectedDocument.Name);
            var result = v.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true reloads the catalogs.
            // RefreshList also resets the selection to the all-documents entry.
            if (result == true)
            {
                RefreshList();
            }
        }
        public bool CanEditCatalogs()
        {
            return PermissionService.CanShare(SelectedDocument, documentType);
        }

        [Command]
        public void Export(string format)
        {
            try
            {
                // The format comes from the command parameter, and CanExport keeps it non-empty.
                ExportDocument(SelectedDocument, format);
            }
            catch (System.Exception c)
            {
                ErrorInfoView.Show(c);
            }
        }
        public bool CanExport(string format)
        {
            return SelectedDocument != null && ExportDocument != null && !string.IsNullOrEmpty(format);
        }


        /// <summary>
        /// Rebuilds the catalog list, which selects the root, and then re-selects the catalog with
        /// the same Id as the one given. If that Id is gone, FirstOrDefault yields null, and the
        /// setter's fallback to id 0 shows all documents.
        /// </summary>
        public void RefreshList(Catalog catalog)
        {
            RefreshList();
            SelectedCatalog = Catalogs.FirstOrDefault(x => x.Id == catalog.Id);
        }

        public void RefreshList()
        {
            // The service returns a flat list, and SetTree puts the synthetic root in front of it.
            SetTree(CatalogService.GetCatlogsForModule(documentType));
        }

        public void SetTree(List<Catalog> source)
        {
            var list = new ObservableCollection<Catalog>();
            // Id 0 is the sentinel that GetReportsFromGroup maps to the full cached list;
            // CanEditCatalog and CanDeleteCatalog refuse it.
            list.Add(new Catalog() { Name = "WSZYSTKIE", Id = 0, Type = documentType }); // generowanie katalogu wszyscy
            // Only the real catalogs are sorted by name, so the synthetic root always stays first.
            foreach (var item in source.OrderBy(x => x.Name))
            {
                list.Add(item);
            }
            Catalogs = list;

            // Selects the root; when it is a different instance from the previous selection, the
            // setter reloads CustomItemSource.
            SelectedCatalog = Catalogs.FirstOrDefault();
        }


        private IEnumerable GetDocuments()
        {
            // Picks the DataService loader by documentType; any other value returns null.
            switch (documentType)
            {
                case DocumentType.Analysis:
                    return DataService.GetAnalysisWithoutData();
                case DocumentType.Report:
                    return DataService.GetReportWithoutData();
                case DocumentType.Sheet:
                    return DataService.GetSpreadsheetsWithoutData();
                default: return null;
            }
        }

        /// <summary>
        /// Cache of every document of this type, filled in the constructor. Catalog filters read it
        /// and Delete removes from it, so the shown code never reloads it from the database.
        /// </summary>
        List<SmEntity> allDocuments = new List<SmEntity>();

        private List<SmEntity> GetReportsFromGroup(int catalogId = 0)
        {
            List<CatalogElement> reportGroupElements = new List<CatalogElement>();
            if (catalogId == 0) // Wszechny
            {
                // Returns the cached list itself rather than a copy; RefreshDocuments wraps it in
                // a new ObservableCollection.
                return allDocuments;
            }
            else
            {
                reportGroupElements.AddRange(CatalogService.GetCatalogItems(catalogId));
                // Catalog items can repeat an element id. For example, ElementIds 5, 5 and 9 give
                // ids [5, 9], and only cached documents with Id 5 or 9 are returned.
                var ids = reportGroupElements.Select(e => e.ElementId).Distinct().ToList();
                return allDocuments.Where(x => ids.Contains(x.Id)).ToList();
            }
        }

        [Command]
        public void AddCatalog()
        {
            var p = SelectedCatalog;
            // The new catalog becomes a child of the selected one through ParentId and takes its
            // Type and GroupId. With the root selected, ParentId is 0.
            Catalog c = new Catalog { ParentId = p.Id, Type = p.Type, GroupId = p.GroupId };
            var view = new EditNamePOWView(c) { Title = "Nowy katalog", WindowStartupLocation = WindowStartupLocation.CenterScreen };
            if (view.ShowDialog() == true)
            {
                // Appended to the end of Catalogs without re-sorting, then selected, which filters
                // the documents by the new catalog.
                Catalogs.Add(c);
                SelectedCatalog = c;
            }
        }
        public bool CanAddCatalog()
        {
            return SelectedCatalog != null;
        }

        [Command]
        public void EditCatalog()
        {
            var item = SelectedCatalog;
            EditNamePOWView view = new EditNamePOWView(item) { WindowStartupLocation = WindowStartupLocation.CenterScreen };
            if (view.ShowDialog() == true)
            {
                // The name is read from the dialog's text box only after the dialog closes with
                // true.
                item.Name = view.textBoxNazwa.Text;
            }
        }
        public bool CanEditCatalog()
        {
            return SelectedCatalog != null && SelectedCatalog.Id != 0 && PermissionService.CanDeleteCatalog(SelectedCatalog);
        }

        [Command]
        public void DeleteCatalog()
        {

            var catalog = SelectedCatalog;
            // Permission is checked again here as well as in CanDeleteCatalog, and a refusal shows
            // a message instead of deleting.
            if (PermissionService.CanDeleteCatalog(catalog))
            {
                if (QuestionView.Show("Czy na pewno usunąć katalog?") == true)
                {
                    var deleted = CatalogService.Delete(catalog);

                    // CatalogService.Delete returns the catalogs it removed; each one is matched
                    // by Id and dropped from Catalogs, and ids not present are skipped.
                    foreach (var item in deleted)
                    {
                        var report = Catalogs.FirstOrDefault(x => x.Id == item.Id);
                        if (report != null) Catalogs.Remove(report);
                    }
                }
            }
            else
            {
                InfoView.Show("Nie masz uprawnień do usunięcia katalogu.");
            }
        }

        public bool CanDeleteCatalog()
        {
            return SelectedCatalog != null && SelectedCatalog.Id != 0 && PermissionService.CanDeleteCatalog(SelectedCatalog);
        }

        /// <summary>
        /// Shows a message worded for the document type; any other type shows nothing.
        /// </summary>
        private void NotHavePermission()
        {
            switch (documentType)
            {
                case DocumentType.Analysis: InfoView.Show("Nie masz uprawnień do tej analizy."); break;
                case DocumentType.Report: InfoView.Show("Nie masz uprawnień do tego raportu."); break;
                case DocumentType.Sheet: InfoView.Show("Nie masz uprawnień do tego arkusza."); break;
            }
        }

        [Command]
        public void ChangeName()
        {
            // Dispatches on documentType; the as cast yields null if the selected entity is not of
            // the class that branch expects.
            if (SelectedDocument != null)
            {
                switch (documentType)
                {
                    case DocumentType.Analysis:
                        ChangeNameAnalysis(SelectedDocument as Analysis);
                        break;
                    case DocumentType.Report:
                        ChangeNameReport(SelectedDocument as Report);
                        break;
                    case DocumentType.Sheet:
                        ChangeNameSpreadsheet(SelectedDocument as Spreadsheet);
                        break;
                    default: break;
                }
            }
        }
        public bool CanChangeName()
        {
            return PermissionService.CanChangeName(SelectedDocument, documentType);
        }



        private void ChangeNameSpreadsheet(Spreadsheet spreadsheet)
        {
            if (PermissionService.CanChangeName(spreadsheet, documentType))
            {
                // The name check passed to SaveView gets the sheet's Id together with the
                // candidate name. After confirmation the stored name is changed first, then the
                // in-memory Name.
                SaveView saveView = new SaveView((name) => DataService.CanSaveSheet(name, spreadsheet.Id), spreadsheet.Name, "Zmień nazwę");
                if (saveView.ShowDialog() == true)
                {
                    DataService.ChangeNameSpreadsheet(spreadsheet.Id, saveView.NameToSave);
                    spreadsheet.Name = saveView.NameToSave;
                }
            }
            else
            {
                NotHavePermission();
            }
        }

        private void ChangeNameReport(Report report)
        {
            if (PermissionService.CanChangeName(report, documentType))
            {
                SaveView saveView = new SaveView(name => DataService.CanSaveReport(name, report.Id), report.Name, "Zmień nazwę");
                if (saveView.ShowDialog() == true)
                {
                    DataService.ChangeNameReport(report.Id, saveView.NameToSave);
                    report.Name = saveView.NameToSave;
                }
            }
            else
            {
                NotHavePermission();
            }
        }

        private void ChangeNameAnalysis(Analysis analysis)
        {
            // Passes DocumentType.Analysis literally rather than documentType; ChangeName reaches
            // this method only from its Analysis branch.
            if (PermissionService.CanChangeName(analysis, DocumentType.Analysis))
            {
                SaveView saveView = new SaveView(name => DataService.CanSaveAnalysisWithName(name, analysis.Id), analysis.Name, "Zmień nazwę");
                if (saveView.ShowDialog() == true)
                {
                    DataService.ChangeNameAnalysis(analysis.Id, saveView.NameToSave);
                    analysis.Name = saveView.NameToSave;
                }
            }
            else
            {
                NotHavePermission();
            }
        }


        [Command]
        public void Delete()
        {
            if (DeleteDocument())
            {
                // Removing the document from both the cache and the shown collection keeps a later
                // catalog switch from showing it again.
                allDocuments.Remove(SelectedDocument);
                CustomItemSource.Remove(SelectedDocument);
            }
        }

        /// <summary>
        /// Returns true only when a type-specific delete reached its DataService call; a refusal, a
        /// cancel or Id 0 all give false.
        /// </summary>
        private bool DeleteDocument()
        {
            switch (documentType)
            {
                case DocumentType.Analysis:
                    return DeleteAnalysis(SelectedDocument as Analysis);
                case DocumentType.Report:
                    return DeleteReport(SelectedDocument as Report);
                case DocumentType.Sheet:
                    return DeleteSpreadsheet(SelectedDocument as Spreadsheet);
                default:
                    break;
            }
            return false;
        }
        private bool CanDeleteDocument()
        {
            return PermissionService.CanDelete(SelectedDocument, documentType);
        }

        public bool CanDelete()
        {
            return SelectedDocument != null && PermissionService.CanDelete(SelectedDocument, documentType);
        }

        private bool DeleteSpreadsheet(Spreadsheet spreadsheet)
        {
            if (PermissionService.CanDelete(spreadsheet, documentType))
            {
                QuestionView question = new QuestionView("Czy na pewno usunąć arkusz " + spreadsheet.Name + "?");
                if (question.ShowDialog() == true)
                {
                    // With Id 0 the DataService call is skipped and false is returned, so Delete
                    // leaves both lists unchanged.
                    if (spreadsheet.Id != 0)
                    {
                        DataService.DeleteSpreadsheet(spreadsheet.Id);
                        return true;
                    }
                }
            }
            else
            {
                NotHavePermission();
            }
            return false;
        }

        private bool DeleteReport(Report report)
        {
            if (PermissionService.CanDelete(report, documentType))
            {
                QuestionView question = new QuestionView("Czy na pewno usunąć raport " + report.Name + "?");
                if (question.ShowDialog() == true)
                {
                    if (report.Id != 0)
                    {
                        DataService.DeleteReport(report.Id);
                        return true;
                    }
                }
            }
            else
            {
                NotHavePermission();
            }
            return false;
        }

        private bool DeleteAnalysis(Analysis analysis)
        {
            if (PermissionService.CanDelete(analysis, documentType))
            {
                QuestionView question = new QuestionView("Czy na pewno usunąć analizę " + analysis.Name + "?");
                if (question.ShowDialog() == true)
                {
                    if (analysis.Id != 0)
                    {
                        DataService.DeleteAnalysis(analysis.Id);
                        return true;
                    }
                }
            }
            else
            {
                NotHavePermission();
            }
            return false;
        }

        [Command]
        public void Properties()
        {
            // Opens a modal property dialog for the focused document; its result is ignored and no
            // list is refreshed afterward.
            var v = new ReportPropertyView(SelectedDocument, documentType);
            v.ShowDialog();
        }

        public bool CanProperties()
        {
            return SelectedDocument != null;
        }

    }
}
