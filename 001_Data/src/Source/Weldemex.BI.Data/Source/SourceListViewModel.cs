/*
 * Backs a window that lists the non-archived data sources the user may see. For the selected
 * source, it also lists the analyses, reports and spreadsheets built on it, fetched without their
 * data. RefreshData reads the sources from the database, replaces DataSources and restores a
 * selection. Setting SelectedDataSource then runs SelectedDataSourceChanged, which rebuilds the
 * three document lists. Commands open the wizard and the properties, share, rename, copy and
 * delete dialogs, and most call RefreshData afterwards so the list matches the database. The host
 * supplies a close callback, used by Select and Close, and optionally an openDocument callback,
 * used by Open.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Data.View;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using Weldemex.BI.UserControls.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Weldemex.BI.Data
{
    public class SourceListViewModel : ViewModelBase
    {
        /// <summary>
        /// Called with the dialog outcome by Select and Close; both calls are null-conditional.
        /// </summary>
        private readonly Action<bool> close;
        /// <summary>
        /// Owner for child dialogs; when it is null, Add centres the wizard on screen and Edit
        /// falls back to OwnerWindow.Current.
        /// </summary>
        private readonly System.Windows.Window parent;
        /// <summary>
        /// Assigned only by the three-argument constructor; without it Open does nothing.
        /// </summary>
        private Action<SmEntity> openDocument;

        public DataSource SelectedDataSource
        {
            get { return GetProperty(() => SelectedDataSource); }
            // SetProperty runs SelectedDataSourceChanged when the value changes, so assigning a
            // source reloads the three document lists.
            set { SetProperty(() => SelectedDataSource, value, SelectedDataSourceChanged); }
        }

        public ObservableCollection<DataSource> DataSources
        {
            get { return GetProperty(() => DataSources); }
            set { SetProperty(() => DataSources, value); }
        }

        public ObservableCollection<SmEntity> Adhocs
        {
            get { return GetProperty(() => Adhocs); }
            set { SetProperty(() => Adhocs, value); }
        }

        public ObservableCollection<SmEntity> Reports
        {
            get { return GetProperty(() => Reports); }
            set { SetProperty(() => Reports, value); }
        }

        public ObservableCollection<SmEntity> Spreadsheets
        {
            get { return GetProperty(() => Spreadsheets); }
            set { SetProperty(() => Spreadsheets, value); }
        }

        public bool DialogResult
        {
            get { return GetProperty(() => DialogResult); }
            set { SetProperty(() => DialogResult, value); }
        }

        /// <summary>
        /// Chains to the two-argument constructor, so RefreshData runs before openDocument is
        /// assigned; RefreshData does not use it.
        /// </summary>
        public SourceListViewModel(Action<bool> close, System.Windows.Window parent, Action<SmEntity> openDocument) : this(close, parent)
        {
            this.openDocument = openDocument;
        }

        public SourceListViewModel(Action<bool> close, System.Windows.Window parent)
        {
            this.close = close;
            this.parent = parent;

            // Loads the sources and selects one before the view binds; load errors are shown by
            // RefreshData itself rather than thrown from the constructor.
            RefreshData();
        }

        [Command]
        public void Open(object obj)
        {
            try
            {
                // The argument is cast with as, so anything that is not an SmEntity reaches the
                // callback as null.
                openDocument?.Invoke(obj as SmEntity);
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        [Command]
        public void Select()
        {
            close?.Invoke(true);
        }

        /// <summary>
        /// Paired with Select by the DevExpress Can-prefix command convention to enable the
        /// command.
        /// </summary>
        public bool CanSelect()
        {
            return SelectedDataSource != null;
        }

        /// <summary>
        /// Assigns new collections rather than clearing the old ones, so bindings pick up the
        /// replacement. A null selection yields empty lists, and any exception is swallowed,
        /// leaving the previous lists visible.
        /// </summary>
        private void SelectedDataSourceChanged()
        {
            try
            {
                if (SelectedDataSource != null)
                {
                    Adhocs = new ObservableCollection<SmEntity>(DataService.GetAnalysisWithoutData(SelectedDataSource));
                    Reports = new ObservableCollection<SmEntity>(DataService.GetReportWithoutData(0, SelectedDataSource));
                    Spreadsheets = new ObservableCollection<SmEntity>(DataService.GetSpreadsheetsWithoutData(0, SelectedDataSource));
                }
                else
                {
                    Adhocs = new ObservableCollection<SmEntity>();
                    Reports = new ObservableCollection<SmEntity>();
                    Spreadsheets = new ObservableCollection<SmEntity>();
                }
            }
            catch (Exception)
            {
            }
        }

        [Command]
        public void Add()
        {
            try
            {
                // Passing null opens the wizard for a new data source.
                var w = new WizzardView(null);
                if (parent != null)
                    w.Owner = parent;
                else
                    w.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                w.ShowDialog();
                // If the wizard's source Id is 0, RefreshData treats it as no request and keeps
                // the current selection instead. Failures here are only logged, not shown.
                RefreshData(w.DataSourceViewModel.DataSource.Id);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        [Command]
        public void Properties()
        {
            var view = new DataSourcePropertiesView(this.SelectedDataSource);
            view.ShowDialog();
        }

        [Command]
        public void Share()
        {
            var view = new ShareDataSurceView(this.SelectedDataSource);
            view.ShowDialog();
        }

        public bool CanShare()
        {
            // Sharing is allowed when the source's author is in DataPermissionService.Users or the
            // current user is an admin.
            return this.SelectedDataSource != null &&
              (DataPermissionService.Users.Contains(this.SelectedDataSource.AuthorId) || PermissionService.IsAdmin());
        }

        [Command]
        public void ChangeName()
        {
            try
            {
                // The name check receives the selected source's Id, whereas SaveAs passes 0.
                var window = new SaveView((name) => DataService.CanSaveApplicationDataSource(name, SelectedDataSource.Id), SelectedDataSource.Name, "Zmiana nazwy");
                if (window.ShowDialog() == true)
                {
                    DataService.ChangeNameDataSource(SelectedDataSource.Id, window.NameToSave);
                    // Updates the in-memory item instead of reloading, so the selection and
                    // document lists stay as they are.
                    SelectedDataSource.Name = window.NameToSave;
                }
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        [Command]
        public void SaveAs()
        {
            try
            {
                var window = new SaveView((name) => DataService.CanSaveApplicationDataSource(name, 0), "", "Zapisz źródło jako");
                if (window.ShowDialog() == true)
                {
                    DataService.CopyDataSource(SelectedDataSource.Id, window.NameToSave);

                    // The reload restores the previously selected source, not the new copy.
                    RefreshData();
                }
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        [Command]
        public void Edit()
        {
            try
            {
                DataSource ds = null;
                using (var context = ApplicationDbContext.GetInstance())
                {
                    // Re-reads the full row because list items are projections holding only a few
                    // columns. If the source was archived in the meantime, ds is null and nothing
                    // opens.
                    ds = context.ApplicationDataSources.FirstOrDefault(x => x.IsArchive == false && x.Id == this.SelectedDataSource.Id);
                }
                if (ds != null)
                {
                    var z = new WizzardView(ds);
                    if (parent != null)
                        z.Owner = parent;
                    else
                        z.Owner = OwnerWindow.Current;
                    z.ShowDialog();
                    RefreshData();
                }
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        [Command]
        public void Refresh()
        {
            try
            {
                RefreshData();
            }
            catch (Exception)
            {
            }
        }

        public bool CanEdit()
        {
            // The selection may be null here; PermissionService decides the result for that case.
            return PermissionService.CanEditDataSource(this.SelectedDataSource);
        }

        [Command]
        public void Delete()
        {
            try
            {
                var question = new QuestionView("Czy napewno chcesz usunąć źródło danych?", parent);
                if (question.ShowDialog() == true)
                {
                    // Items with an Id of 0 or less skip the database delete entirely.
                    if (SelectedDataSource.Id > 0)
                    {
                        using (var ctx = ApplicationDbContext.GetInstance())
                        {
                            var ds = ctx.ApplicationDataSources.FirstOrDefault(x => x.IsArchive == false && x.Id == this.SelectedDataSource.Id);
                            if (ds != null)
                            {
                                // Refuses the delete while any analysis or spreadsheet link
                                // references the source. The return still disposes the context
                                // through the using block.
                                if (ctx.Analysis.Any(x => x.DataSourceId == ds.Id) || ctx.SpreadheetDataSource.Any(x => x.DataSourceId == ds.Id))
                                {
                                    ErrorInfoView.Show("Nie można usunąć źródła danych ponieważ jest w użyciu.");
                                    return;
                                }

                                // Soft delete: the row is kept but flagged, and RefreshData
                                // filters flagged rows out.
                                ds.IsArchive = true;
                                ctx.SaveChanges();
                                // Removes the item locally rather than reloading; setting the
                                // selection to null then empties the three document lists through
                                // the change handler.
                                this.DataSources.Remove(SelectedDataSource);
                                this.SelectedDataSource = null;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure gets the same generic message, while the exception details go only
                // to the log.
                ErrorInfoView.Show("Nie można usunąć źródła danych.");
                Log.Error(ex);
            }
        }

        public bool CanDelete()
        {
            return SelectedDataSource != null;
        }

        [Command]
        public void Close()
        {
            // Close always reports false, unlike Select, which passes true.
            this.DialogResult = false;
            close?.Invoke(this.DialogResult);
        }

        /// <summary>
        /// A null or 0 restoreSelectId means keep the current selection. Example: source 7 is
        /// selected and RefreshData() runs, so 7 is reselected if still visible; otherwise the
        /// first item is selected, and an empty list leaves the selection null.
        /// </summary>
        private void RefreshData(int? restoreSelectId = null)
        {
            try
            {
                if (restoreSelectId == null || restoreSelectId == 0)
                    restoreSelectId = SelectedDataSource?.Id;

                // Clearing first also empties the document lists while the sources reload.
                SelectedDataSource = null;
                using (var ctx = ApplicationDbContext.GetInstance())
                {
                    bool isAdmin = PermissionService.IsAdmin();

                    var dataSourcesQuery = ctx.ApplicationDataSources.Where(x => x.IsArchive == false);
                    // Non-admins see only the sources the WhereCanEdit filter lets through.
                    if (!isAdmin)
                    {
                        dataSourcesQuery = dataSourcesQuery.WhereCanEdit();
                    }
                    // Only these columns are loaded, so every other property of the list items
                    // keeps its default value.
                    var dataSources = dataSourcesQuery
                        .Select(x => new DataSource
                        {
                            Id = x.Id,
                            Name = x.Name,
                            AuthorId = x.AuthorId,
                            CreateDate = x.CreateDate,
                            Edit = x.Edit,
                            ModificationAuthorId = x.ModificationAuthorId,
                            ModificationDate = x.ModificationDate,
                            Type = x.Type
                        }).ToList();
                    DataSources = new ObservableCollection<DataSource>(dataSources);
                    if (restoreSelectId != null)
                        this.SelectedDataSource = DataSources.FirstOrDefault(x => x.Id == restoreSelectId.Value);
                    if (this.SelectedDataSource == null)
                        this.SelectedDataSource = DataSources.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }
    }
}
