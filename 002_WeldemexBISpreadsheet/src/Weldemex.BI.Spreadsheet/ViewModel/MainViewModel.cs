/*
 * Connects a DevExpress spreadsheet module to stored spreadsheet records and their data sources.
 * Commands open a document (directly or through a picker), save it in place or as a new record,
 * refresh bound tables, pivot tables and charts, and start the dialogs for data sources, sharing,
 * properties and export. The spreadsheet control currently held in SpreadsheetItem is the shared
 * state almost every command reads, and the Can* methods gate the commands on it. Adding data to a
 * sheet is not done here: it is handed to subscribers through the AddNewSheet and
 * AddToCurrentSheetStartRangeAction events. Status-bar properties summarise the current cell
 * selection.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Charts;
using DevExpress.Utils;
using DevExpress.Xpf.Spreadsheet;
using DevExpress.XtraSpreadsheet.Services;
using DevExpress.XtraSpreadsheet.Services.Implementation;
using Microsoft.EntityFrameworkCore;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Data.View;
using Weldemex.BI.Framework;
using Weldemex.BI.Spreadsheet.View;
using Weldemex.BI.UserControls;
using Weldemex.BI.UserControls.View;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;

namespace Weldemex.BI.Spreadsheet.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Callback that closes the whole module; Close invokes it once the open documents are
        /// dealt with.
        /// </summary>
        private Action closeModule;

        public MainViewModel(Action close)
        {
            // The close callback is stored as is; Close checks it for null before invoking it.
            closeModule = close;
        }

        [Command]
        public void Share()
        {
            try
            {
                // The dialog is given the Id of the active spreadsheet record, so CanShare must
                // have confirmed that a record and the share permission exist.
                ShareView view = new ShareView(DocumentType.Spreadsheet, this.SpreadsheetAnalysis.Id);
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        /// <summary>
        /// Enables Share only when a control with a spreadsheet record is active and the permission
        /// service allows sharing that record.
        /// </summary>
        public bool CanShare()
        {
            return this.SpreadsheetAnalysis != null && PermissionService.CanShare(this.SpreadsheetAnalysis, DocumentType.Spreadsheet);
        }

        [Command]
        public void Open(int? documentId)
        {
            // With no id, the user picks a document in a dialog that can also preview or export
            // entries. With an id, the record is loaded at once. Either way, nothing opens unless
            // a record is obtained.
            try
            {
                Data.Model.Spreadsheet spreadsheet = null;
                if (null == documentId)
                {
                    OpenDocumentView view = new OpenDocumentView(DocumentType.Spreadsheet, null);
                    // Preview and export from the picker are handled here, so the picker can show
                    // or export a document without opening it as a tab.
                    view.ViewModel.DocumentPreview += View_DocumentPreview;
                    view.ViewModel.ExportDocument += View_ExportDocument;
                    view.ShowDialog();
                    // Only an explicit OK (true) loads the selected record; Cancel or closing the
                    // window leaves spreadsheet null and opens nothing.
                    if (view.DialogResult == true)
                        spreadsheet = DataService.GetSpreadsheetWithDataSources(view.ViewModel.SelectedDocument.Id);
                }
                else
                    spreadsheet = DataService.GetSpreadsheetWithDataSources((int)documentId);
                if (spreadsheet != null)
                {
                    // Building the control and loading its document run behind the waiting
                    // indicator, and errors from that work are reported through the second
                    // callback rather than the outer catch.
                    ShowWaitingRings.Show(() =>
                    {
                        SmSpreadsheetControl SpreadsheetItem = new SmSpreadsheetControl(spreadsheet)
                        {
                            ShowFormulaBar = true,
                            DocumentSource = spreadsheet.Document,
                        };
                        // OpenInView is assigned from outside this class; it places the new
                        // control in a view tab under the given caption.
                        OpenInView(SpreadsheetItem, spreadsheet.Name);

                    }, ex => { ErrorInfoView.Show(ex); });
                }
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        private void View_DocumentPreview(SmEntity obj)
        {
            // Loads the record with its data for a read-only preview. A plain SpreadsheetControl
            // is built rather than the module's own control, because it is only used for printing.
            var spreadsheet = DataService.GetSpreadsheetWithData(obj.Id);
            SpreadsheetControl SpreadsheetItem = new SpreadsheetControl
            {
                DocumentSource = spreadsheet.Document
            };
            // The sparkline image service is registered before the control goes to print preview,
            // so the preview renders with it in place.
            SpreadsheetItem.AddService(typeof(ISparklineImageService), new WpfSparklineImageService());

            PrintingConfiguration.ShowPrintPreview(null, SpreadsheetItem, spreadsheet.Name);
        }

        private void View_ExportDocument(SmEntity arg1, string format)
        {
            // Same throwaway-control setup as the preview, but the control goes to Export with the
            // format chosen in the picker.
            var spreadsheet = DataService.GetSpreadsheetWithData(arg1.Id);
            SpreadsheetControl SpreadsheetItem = new SpreadsheetControl
            {
                DocumentSource = spreadsheet.Document
            };
            SpreadsheetItem.AddService(typeof(ISparklineImageService), new WpfSparklineImageService());
            Export(spreadsheet, SpreadsheetItem, format);
        }

        /// <summary>
        /// Document group holding the open spreadsheet tabs; Close counts and removes its items.
        /// </summary>
        public DevExpress.Xpf.Docking.DocumentGroup Group { get; set; }
        /// <summary>
        /// Otwiera arkusz w nowej zakładce widoku (SpreadsheetUC.Open).
        /// </summary>
        public Action<SmSpreadsheetControl, string> OpenInView { get; set; }
        /// <summary>
        /// The active spreadsheet control. GetProperty/SetProperty raise property-change
        /// notifications, so bindings and command states follow the active tab.
        /// </summary>
        public SmSpreadsheetControl SpreadsheetItem
        {
            get { return GetProperty(() => SpreadsheetItem); }
            set { SetProperty(() => SpreadsheetItem, value); }
        }
        /// <summary>
        /// Docking manager of the module; it has an internal setter, so only this assembly assigns
        /// it.
        /// </summary>
        public DevExpress.Xpf.Docking.DockLayoutManager DockManager { get; internal set; }
        /// <summary>
        /// Database record behind the active control, or null when no control is active. Most Can*
        /// methods test it.
        /// </summary>
        public Data.Model.Spreadsheet SpreadsheetAnalysis
        {
            get
            {
                return SpreadsheetItem?.Spreadsheet;
            }

        }

        /// <summary>
        /// Adds data-source entries to the context menu. Once the first test is unrolled, it passes
        /// only for Chart, Drawing, Cell, PivotTable and Row menus; any other menu type is left
        /// unchanged.
        /// </summary>
        private void SpreadsheetItem_PopupMenuShowing(object sender, DevExpress.Xpf.Spreadsheet.Menu.PopupMenuShowingEventArgs e)
        {
            if (!(e.MenuType != DevExpress.Xpf.Spreadsheet.SpreadsheetMenuType.Chart
                && e.MenuType != DevExpress.Xpf.Spreadsheet.SpreadsheetMenuType.Drawing
                && e.MenuType != DevExpress.Xpf.Spreadsheet.SpreadsheetMenuType.Cell
                && e.MenuType != DevExpress.Xpf.Spreadsheet.SpreadsheetMenuType.PivotTable
                && e.MenuType != DevExpress.Xpf.Spreadsheet.SpreadsheetMenuType.Row)
                || e.MenuType == DevExpress.Xpf.Spreadsheet.SpreadsheetMenuType.Chart)
            {
                var spreadsheetControl = sender as SmSpreadsheetControl;
                var spreadsheet = spreadsheetControl?.Spreadsheet;
                var activeWorksheet = spreadsheetControl?.ActiveWorksheet;
                var ActiveCell = spreadsheetControl?.ActiveCell;
                Data.Model.SpreadheetDataSource dataSource = null;
                // A data source is matched by comparing its ObjectName with the name of the
                // spreadsheet object under the cursor. The first match ends the search, so a
                // duplicate ObjectName resolves to the earlier list entry.
                if (spreadsheet?.DataSources != null && activeWorksheet != null)
                {
                    foreach (var item in spreadsheet.DataSources)
                    {
                        if (e.MenuType == DevExpress.Xpf.Spreadsheet.SpreadsheetMenuType.PivotTable)
                        {
                            // Pivot menu: the pivot table whose location contains the active cell
                            // is the candidate.
                            var table = activeWorksheet.PivotTables.FirstOrDefault(x => x.Location.Range.Contains((CellRange)ActiveCell));
                            if (table != null && table.Name == item.ObjectName)
                            {
                                dataSource = item;
                                break;
                            }
                        }
                        else if (e.MenuType == DevExpress.Xpf.Spreadsheet.SpreadsheetMenuType.Drawing)
                        {
                            // Drawing menu: the chart currently selected in the active worksheet
                            // is the candidate.
                            var chart = activeWorksheet.SelectedChart;
                            if (chart != null && chart.Name == item.ObjectName)
                            {
                                dataSource = item;
                                break;
                            }
                        }
                        else
                        {
                            // Cell, Row and Chart menus all reach this branch and look for a
                            // worksheet table that contains the active cell.
                            var table = activeWorksheet.Tables.FirstOrDefault(x => x.Range.Contains((CellRange)ActiveCell));
                            if (table != null && table.Name == item.ObjectName)
                            {
                                dataSource = item;
                                break;
                            }
                        }
                    }
                }
                // With no match, the menu keeps its built-in items. With a match, it gains a
                // data-source-name item and a refresh item, plus a parameters item only when the
                // source defines parameters.
                if (dataSource != null)
                {

                    var dataSourceNameItem = new DevExpress.Xpf.Bars.BarButtonItem { Content = "Źródło danych" };
                    dataSourceNameItem.ItemClick += (s, p) => ShowDataSourceName(dataSource);
                    var refreshItem = new DevExpress.Xpf.Bars.BarButtonItem { Content = "Odśwież" };
                    refreshItem.ItemClick += (s, p) => Refresh(dataSource);
                    e.Menu.Items.Add(dataSourceNameItem);
                    e.Menu.Items.Add(refreshItem);
                    if(dataSource.Parameters.Count > 0 )
                    {
                        var parametersItem = new DevExpress.Xpf.Bars.BarButtonItem { Content = "Parametry" };
                        parametersItem.ItemClick += (s, p) => Parameters(dataSource);
                        e.Menu.Items.Add(parametersItem);
                    }

                }
            }
        }

        void Parameters(SpreadheetDataSource dataSource)
        {
            try
            {
                // The dialog receives this view model, so the parameters it edits can be applied
                // back through it. Errors go to the log only; no message is shown to the user.
                var view = new ParameterView(dataSource, this);
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void ShowDataSourceName(SpreadheetDataSource dataSource)
        {
            try
            {
                // The properties window opens only when a non-empty name comes back for the
                // source's DataSourceId.
                string name = DataService.GetDataSourceName(dataSource.DataSourceId);
                if (!string.IsNullOrEmpty(name))
                    new DataSourceProperties(name).ShowDialog();
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        /// <summary>
        /// Marks a tab as modified by appending a single "*" to its panel caption. The mark is not
        /// removed here; both save paths reset the caption to the record name, which drops it.
        /// </summary>
        private void Spreadsheet_ModifiedChanged(object sender, EventArgs e)
        {
            DevExpress.Xpf.Spreadsheet.SpreadsheetControl spreadsheetControl = sender as DevExpress.Xpf.Spreadsheet.SpreadsheetControl;
            var panel = DevExpress.Xpf.Core.Native.LayoutHelper.FindParentObject<SpreadsheetPanel>(spreadsheetControl);
            if (panel != null)
            {
                // The EndsWith check stops repeated change events from stacking several asterisks.
                if (spreadsheetControl.Modified)
                {
                    string newCaption = panel.Caption.ToString();
                    if (!newCaption.EndsWith("*"))
                        panel.Caption = newCaption + "*";
                }
            }
        }

        [Command]
        public void Save()
        {
            try
            {
                // Saves the active control; a failure is shown with a save-failed message instead
                // of propagating.
                Save(SpreadsheetItem);
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex, "Nie udało się zapisać arkusza.");
            }
        }

        /// <summary>
        /// Save is enabled only when a spreadsheet record is active and the control itself reports
        /// that it can save.
        /// </summary>
        public bool CanSave()
        {
            if (this.SpreadsheetAnalysis != null)
            {
                return SpreadsheetItem.CanSave;
            }
            return false;
        }

        /// <summary>
        /// Chooses the save path. Id 0 means the record has never been stored, so it goes through
        /// the name dialog as a first save (not "save as"); otherwise the existing row is updated
        /// in place.
        /// </summary>
        public void Save(SmSpreadsheetControl SpreadsheetItem)
        {
            if (SpreadsheetItem.Spreadsheet == null)
                return;
            if (SpreadsheetItem.Spreadsheet.Id == 0)
                Save(SpreadsheetItem, false);
            else
                SaveInternal(SpreadsheetItem);
        }

        private void SaveInternal(SmSpreadsheetControl SpreadsheetItem)
        {
            // Unused data sources are cleared before the save, so the comparison below treats them
            // as removed and deletes their rows.
            SpreadsheetItem.ClearUnusedDataSources();
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Loads a tracked copy of the stored record with its file and data sources, so the
                // context can compute deletes, updates and inserts against it. If the row no
                // longer exists, nothing is saved and Modified stays set.
                var sp = db.Spreadsheet.Include(x => x.SpreadsheetFile).Include(d => d.DataSources).ThenInclude(y => y.DataSource).FirstOrDefault(x => x.Id == SpreadsheetItem.Spreadsheet.Id);
                if (sp != null)
                {
                    // Stored sources whose Id is missing from the in-memory list are deleted.
                    // Example: stored {4, 7}, in memory {4, new}: row 7 is removed.
                    List<SpreadheetDataSource> dataSourcesToRemove = sp.DataSources.Where(x => !SpreadsheetItem.Spreadsheet.DataSources.Any(d => d.Id == x.Id)).ToList();
                    if (dataSourcesToRemove.Any())
                    {
                        foreach (var item in dataSourcesToRemove)
                            db.SpreadheetDataSource.Remove(item);
                    }
                    // Stored sources that still exist take the serialized parameter data from
                    // their in-memory counterpart.
                    foreach (var item in sp.DataSources)
                    {
                        var dataSource = SpreadsheetItem.Spreadsheet.DataSources.FirstOrDefault(x => x.Id == item.Id);
                        if (dataSource != null)
                            item.ParamData = dataSource.SetParamData();
                    }
                    // Sources with Id 0 are new. Their DataSource navigation is cleared so only
                    // DataSourceId links them, and the context does not also try to attach the
                    // referenced DataSource object.
                    foreach (var item in SpreadsheetItem.Spreadsheet.DataSources.Where(x => x.Id == 0))
                    {
                        item.SetParamData();
                        item.DataSource = null;
                        sp.DataSources.Add(item);
                    }
                    // The file content is the whole workbook re-serialized as XLSX bytes,
                    // replacing the previous content.
                    sp.SpreadsheetFile.Data = GetBuffer(SpreadsheetItem);
                    sp.ModificationDate = DateTime.Now;
                    sp.ModificationAuthorId = PermissionService.CurentUserId;
                    db.SaveChanges();
                    if (SpreadsheetItem != null)
                    {
                        // The control is switched to the freshly saved record, and the caption is
                        // reset to the record name, which drops any "*" mark.
                        SpreadsheetItem.Spreadsheet = sp;
                        var panel = DevExpress.Xpf.Core.Native.LayoutHelper.FindParentObject<SpreadsheetPanel>(SpreadsheetItem);
                        if (panel != null)
                            panel.Caption = sp.Name;
                    }
                    this.SpreadsheetItem.Modified = false;
                }
            }
        }

        /// <summary>
        /// Appends a data source to the active record, creating the list first if it is null.
        /// Nothing happens when no spreadsheet is active.
        /// </summary>
        internal void AddDataSource(SpreadheetDataSource dataSource)
        {
            Data.Model.Spreadsheet spreadsheet = this.SpreadsheetItem?.Spreadsheet;
            if (spreadsheet != null)
            {
                if (spreadsheet.DataSources == null)
                    spreadsheet.DataSources = new List<SpreadheetDataSource>();
                spreadsheet.DataSources.Add(dataSource);
            }
        }

        /// <summary>
        /// Raised by SetDataSource; the subscriber creates a new sheet for the given data source.
        /// </summary>
        public event Action<DataSource> AddNewSheet;
        /// <summary>
        /// Raised with the starting cell reference, the data source, whether to use a new sheet and
        /// whether to use a new file.
        /// </summary>
        public event Action<string, SpreadheetDataSource, bool, bool> AddToCurrentSheetStartRangeAction;

        internal void SetDataSource(DataSource selectedDataSource)
        {
            AddNewSheet?.Invoke(selectedDataSource);
        }

        internal void RaiseAddToCurrentSheetStartRangeAction(string cell, SpreadheetDataSource DataSource, bool newSheet, bool newFile)
        {
            AddToCurrentSheetStartRangeAction?.Invoke(cell, DataSource, newSheet, newFile);
        }

        [Command]
        public void Close()
        {
            // With no open tabs, the module closes without asking. Otherwise the user must
            // confirm, because unsaved changes are discarded.
            if (Group.Items.Count == 0)
                closeModule?.Invoke();
            else if (QuestionView.Show("Czy chcesz zamknąć moduł arkuszy? Wszystkie nie zapisane zmiany zostaną utracone.") == true)
            {
                try
                {
                    // Tabs are removed from a copy of the item list, because removing from
                    // Group.Items while enumerating it would change the collection during the
                    // loop.
                    foreach (var item in Group.Items.ToList())
                    {
                        Group.Remove(item);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
                // The module closes even if removing a tab threw; the error is only logged.
                closeModule?.Invoke();
            }
        }

        [Command]
        public void RefreshAll()
        {
            Refresh();
        }

        public bool CanRefreshAll()
        {
            // Enabled only when the active spreadsheet has at least one data source.
            return SpreadsheetItem?.Spreadsheet.DataSources?.Any() == true;
        }

        public void Refresh()
        {
            Data.Model.Spreadsheet SelectedAnalysis = SpreadsheetItem?.Spreadsheet;
            if (SelectedAnalysis.DataSources == null)
                return;
            ShowWaitingRings.Show(() =>
            {
                // Iterates over a copy because InternalRefresh may remove entries from DataSources
                // during the loop.
                foreach (var item in SelectedAnalysis.DataSources.ToList())
                {
                    InternalRefresh(SelectedAnalysis, item);
                }
            }, ex => { ErrorInfoView.Show(ex); });
        }

        public void Refresh(SpreadheetDataSource item)
        {
            // Refreshes a single source behind the waiting indicator; errors are shown in the
            // error dialog.
            Data.Model.Spreadsheet SelectedAnalysis = SpreadsheetItem?.Spreadsheet;
            if (SelectedAnalysis.DataSources == null)
                return;
            ShowWaitingRings.Show(() =>
            {
                InternalRefresh(SelectedAnalysis, item);

            }, ex => { ErrorInfoView.Show(ex); });
        }

        private void InternalRefresh(Data.Model.Spreadsheet selectedAnalysis, SpreadheetDataSource item)
        {
            Table table;
            PivotTable pivotTable;
            Chart chart;
            // Reloads the data source definition by id, so the refresh uses its current stored
            // version.
            item.DataSource = DataService.GetDataSource(item.DataSourceId);
            // A source with a blank ObjectName cannot be located in the workbook, so it is dropped
            // from the list.
            if (string.IsNullOrWhiteSpace(item.ObjectName)) { selectedAnalysis.DataSources.Remove(item); return; }
            IWorkbook workbook = SpreadsheetItem.ActiveWorksheet.Workbook;
            // Looks up the named object across every worksheet, first as a table, then as a pivot
            // table, then as a chart. Only the first kind found is refreshed.
            table = workbook.Worksheets.SelectMany(x => x.Tables).FirstOrDefault(x => x.Name == item.ObjectName);
            pivotTable = workbook.Worksheets.SelectMany(x => x.PivotTables).FirstOrDefault(x => x.Name == item.ObjectName);
            chart = workbook.Worksheets.SelectMany(x => x.Charts).FirstOrDefault(x => x.Name == item.ObjectName);
            // When no object carries the name any more, the source is dropped. This is how refresh
            // prunes sources whose target was deleted.
            if (table == null && pivotTable == null && chart == null)
            {
                selectedAnalysis.DataSources.Remove(item);
                return;
            }
            // Fetches fresh rows as a DataTable, using the source's current parameter values.
            var xlsSource = item.GetDataTable(item.Parameters);
            if (table != null)
            {
                RefreshTable(table, xlsSource);
            }
            else if (pivotTable != null)
            {
                var options = new ExternalDataSourceOptions();
                options.ImportHeaders = true;
                options.SkipHiddenRows = true;
                // Uses the worksheet whose name equals the pivot table's name as the data sheet.
                // It is cleared and refilled from A1 with a header row.
                var sheet = workbook.Worksheets.FirstOrDefault(x => x.Name == pivotTable.Name);
                sheet.Clear(sheet.GetUsedRange());
                var data = sheet.DataBindings.BindToDataSource(xlsSource, sheet.Range["A1"], options);
                // The pivot is pointed at the newly bound range. The binding is then removed, so
                // the cells remain as static values, and the cache refresh recomputes the pivot
                // from them.
                pivotTable.ChangeDataSource(data.Range);
                sheet.DataBindings.Remove(data);
                pivotTable.Cache.Refresh();
            }
            else if (chart != null)
            {
                var options = new ExternalDataSourceOptions();
                options.ImportHeaders = true;
                options.SkipHiddenRows = true;
                // Same data-sheet approach as the pivot case: the sheet named like the chart is
                // refilled from A1 and the chart's series are reselected over the new range.
                var sheet = workbook.Worksheets.FirstOrDefault(x => x.Name == chart.Name);
                sheet.Clear(sheet.GetUsedRange());
                var data = sheet.DataBindings.BindToDataSource(xlsSource, sheet.Range["A1"], options);
                chart.SelectData(data.Range);
                sheet.DataBindings.Remove(data);
            }
        }

        /// <summary>
        /// Rebuilds a table from new data. The table's formatting and its sort and filter state are
        /// captured first, the table is deleted and re-created over freshly bound data, then the
        /// captured settings are replayed onto the new table.
        /// </summary>
        private void RefreshTable(Table table, DataTable xlsSource)
        {

            var options = new ExternalDataSourceOptions();
            options.ImportHeaders = true;
            options.SkipHiddenRows = true;
            CellRange range = table.Range;
            Worksheet source = table.Range.Worksheet;
            string name = table.Name;
            bool showHeaders = table.ShowHeaders;
            bool columnStripes = table.ShowTableStyleColumnStripes;
            bool firstColumn = table.ShowTableStyleFirstColumn;
            bool lastColumn = table.ShowTableStyleLastColumn;
            bool rowStripes = table.ShowTableStyleRowStripes;
            bool showTotals = table.ShowTotals;
            var style = table.Style;
            // Restore steps are recorded as actions, because they can only be applied once the new
            // table exists.
            var restore = new List<Action<Table>>();
            foreach (var sortCondition in table.AutoFilter.SortState.Conditions)
            {
                // Sort state is kept by column name, not by position, so it survives columns that
                // moved in the new data. A sort on a column that no longer exists is skipped.
                string columnName = table.Columns[sortCondition.ColumnIndex].Name;
                bool descending = sortCondition.Descending;
                restore.Add(t =>
                {
                    var column = t.Columns.FirstOrDefault(x => x.Name == columnName);
                    if (column != null)
                        t.AutoFilter.SortState.Sort(column.Index, descending);
                });
            }
            // Filters are matched to the new data by column name, and the restore step uses that
            // column's position in the new DataTable. A column missing from the new data loses its
            // filter.
            for (int i = 0; i < table.AutoFilter.Columns.Count; i++)
            {
                int index = -1;
                var column = xlsSource.Columns.Cast<DataColumn>().FirstOrDefault(x => x.ColumnName == table.Columns[i].Name);
                if (column == null)
                    continue;
                index = xlsSource.Columns.IndexOf(column);
                var sourceColumn = table.AutoFilter.Columns[i];
                switch (sourceColumn.FilterType)
                {
                    // None and Values filters, and any unlisted filter type, are not carried over
                    // to the rebuilt table.
                    case FilterType.None:
                        continue;
                    case FilterType.Values:
                        continue;
                    case FilterType.Top10:
                        var top10Type = sourceColumn.Top10Type;
                        var top10Value = sourceColumn.Top10Value;
                        restore.Add(t => t.AutoFilter.Columns[index].ApplyTop10Filter(top10Type, top10Value));
                        break;
                    case FilterType.CustomFilter:
                        var first = sourceColumn.CustomFilter.FirstCriteria;
                        var firstOperator = sourceColumn.CustomFilter.FirstCriteriaOperator;
                        var second = sourceColumn.CustomFilter.SecondCriteria;
                        var secondOperator = sourceColumn.CustomFilter.SecondCriteriaOperator;
                        var criterionAnd = sourceColumn.CustomFilter.CriterionAnd;
                        // If the custom filter has no second criterion, the single-criterion
                        // overload is used.
                        restore.Add(t =>
                        {
                            if (second != null)
                                t.AutoFilter.Columns[index].ApplyCustomFilter(first, firstOperator, second, secondOperator, criterionAnd);
                            else
                                t.AutoFilter.Columns[index].ApplyCustomFilter(first, firstOperator);
                        });
                        break;
                    case FilterType.FilterCriteria:
                        // Filter values and date groupings are copied into arrays now, because the
                        // old table and its filter objects are deleted before the restore runs.
                        var filters = sourceColumn.FilterCriteria.Filters?.ToArray();
                        var dateGroupings = sourceColumn.FilterCriteria.DateGroupings?.ToArray();
                        restore.Add(t => t.AutoFilter.Columns[index].ApplyFilterCriteria(filters, dateGroupings));
                        break;
                    case FilterType.DynamicFilter:
                        var dynamicFilterType = sourceColumn.DynamicFilterType;
                        restore.Add(t => t.AutoFilter.Columns[index].ApplyDynamicFilter(dynamicFilterType));
                        break;
                    default:
                        continue;
                }
            }
            // The old table must be deleted before binding, since the new data is written into the
            // same range.
            table.Delete();

            // Binds the data at the old table's range with headers, makes a table over the
            // resulting range, then removes the binding so the table holds static values.
            var data = source.DataBindings.BindToDataSource(xlsSource, range, options);
            var newTable = source.Tables.Add(data.Range, true);
            source.DataBindings.Remove(data);
            // The original name is reapplied, so the data source's ObjectName still finds this
            // table on the next refresh.
            newTable.Name = name;
            newTable.ShowHeaders = showHeaders;
            newTable.ShowTableStyleColumnStripes = columnStripes;
            newTable.ShowTableStyleFirstColumn = firstColumn;
            newTable.ShowTableStyleLastColumn = lastColumn;
            newTable.ShowTableStyleRowStripes = rowStripes;
            newTable.ShowTotals = showTotals;
            newTable.Style = style;
            // Sorts and filters are replayed only after the style and display options are
            // restored.
            foreach (var action in restore)
                action(newTable);

        }

        public bool CanRefresh()
        {
            var spreadsheet = SpreadsheetItem?.Spreadsheet;
            try
            {
                // True only when a control is active and its spreadsheet has at least one data
                // source. Any exception is logged and the result is false.
                return SpreadsheetItem != null && spreadsheet?.DataSources?.Count > 0;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            return false;
        }

        [Command]
        public void SaveAs()
        {
            try
            {
                // Always asks for a new name and stores a new record, even if the current one is
                // already saved.
                Save(SpreadsheetItem, true);
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex, "Nie udało się zapisać arkusza.");
            }
        }

        public bool CanSaveAs()
        {
            // Requires an active spreadsheet and the permission to create spreadsheets, because
            // Save As inserts a new record.
            if (this.SpreadsheetAnalysis != null)
            {
                return PermissionService.CanCreateNewSpreadsheet();
            }
            return false;
        }

        /// <summary>
        /// Creates a new record from the current workbook. A name is asked for first, and nothing
        /// is written unless the dialog returns true. saveAsTitle selects the dialog caption.
        /// </summary>
        public void Save(SmSpreadsheetControl SpreadsheetItem, bool saveAsTitle)
        {
            if (SpreadsheetItem?.Spreadsheet == null)
                return;
            string title = "";
            // Unused data sources are cleared before copying, so the new record does not carry
            // them.
            SpreadsheetItem.ClearUnusedDataSources();
            if (ShowSaveAsDialog(out title, saveAsTitle) == true)
            {
                var existing = new Data.Model.Spreadsheet();
                existing.Name = title;
                existing.SpreadsheetFile = new SpreadsheetFile() { Data = GetBuffer(SpreadsheetItem) };
                if (SpreadsheetItem.Spreadsheet.DataSources != null)
                {
                    // Each source is copied into a new entry with the listed fields. The in-memory
                    // originals are also set to Id 0 and pointed at the new record, after their
                    // parameter data is serialized.
                    foreach (var item in SpreadsheetItem.Spreadsheet.DataSources)
                    {
                        item.SetParamData();
                        item.Id = 0;
                        item.Spreadsheet = existing;
                        existing.DataSources.Add(new SpreadheetDataSource
                        {
                            ParamData = item.ParamData,
                            DataSourceId = item.DataSourceId,
                            DataSourceTableName = item.DataSourceTableName,
                            ObjectName = item.ObjectName,
                            XLObjectType = item.XLObjectType,
                            Name = item.Name
                        });
                    }
                }
                // Insert happens in a short-lived context; SaveChanges assigns existing.Id, which
                // the reload below relies on.
                using (var db = ApplicationDbContext.GetInstance())
                {
                    db.Spreadsheet.Add(existing);
                    db.SaveChanges();
                }
                if (SpreadsheetItem != null)
                {
                    // The control is switched to the reloaded record with its data sources, so
                    // later saves go through the in-place update path.
                    existing = DataService.GetSpreadsheetWithDataSources(existing.Id);
                    SpreadsheetItem.Spreadsheet = existing;
                    var panel = DevExpress.Xpf.Core.Native.LayoutHelper.FindParentObject<SpreadsheetPanel>(SpreadsheetItem);
                    if (panel != null)
                        panel.Caption = existing.Name;
                }
                this.SpreadsheetItem.Modified = false;
            }
        }

        private byte[] GetBuffer(SpreadsheetControl SpreadsheetItem)
        {
            // A null control yields null instead of an empty buffer.
            if (SpreadsheetItem == null) return null;
            using (MemoryStream stream = new MemoryStream())
            {
                SpreadsheetItem.SaveDocument(stream, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
                return stream.ToArray();
            }
        }

        private bool? ShowSaveAsDialog(out string reportTitle, bool saveAs)
        {
            // The dialog validates the typed name by calling CanSaveSheet with that name and
            // record id 0.
            var func = new Func<string, string>((string name) => DataService.CanSaveSheet(name, 0));
            // Starts with an empty name. The caption is "Zapisz jako" for Save As and "Zapisz" for
            // a first save.
            var saveView = new SaveView(func, "", saveAs ? "Zapisz jako" : "Zapisz") { Owner = OwnerWindow.Current, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            var result = saveView.ShowDialog();
            // The entered name is returned through the out parameter even when the dialog is
            // cancelled; callers act on it only when the result is true.
            reportTitle = saveView.NameToSave;
            return result;

        }

        [Command]
        public void EditDataSource()
        {
            try
            {
                Data.SelectDataSourceWindow view = new Data.SelectDataSourceWindow() { Owner = OwnerWindow.Current, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                if (view.ShowDialog() == true)
                {
                    // The placement dialog starts at the active cell's A1 reference, or at "A1"
                    // when no control is open.
                    var displayView = new ChooseDisplayModeView(view.SelectedDataSource, this.SpreadsheetItem == null ? "A1" : this.SpreadsheetItem.ActiveCell.GetReferenceA1());
                    if (displayView.ShowDialog() == true)
                    {
                        // The source is created with the object type chosen in the placement
                        // dialog. The actual insertion is left to the subscriber of
                        // AddToCurrentSheetStartRangeAction.
                        SpreadheetDataSource dataSource = new SpreadheetDataSource(view.SelectedDataSource, null, displayView.XLObjectType);
                        ShowWaitingRings.Show(() =>
                        {
                            // The last argument is true when no spreadsheet is open, which asks
                            // the subscriber to create a new file.
                            RaiseAddToCurrentSheetStartRangeAction(displayView.StartingCell, dataSource, displayView.NewSheet, this.SpreadsheetItem == null);
                        });
                    }
                }
            }
            catch (NotSelectedTableException) { }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        private void Export(SmEntity SpreadsheetAnalysis, DevExpress.Xpf.Spreadsheet.SpreadsheetControl SpreadsheetItem, string format)
        {
            try
            {
                // Export falls back to "Arkusz1" as the file name when the record has no name.
                string fileName = "Arkusz1";
                if (!string.IsNullOrEmpty(SpreadsheetAnalysis.Name))
                    fileName = SpreadsheetAnalysis.Name;
                ExportDocumentService.ExportSpreadsheet(SpreadsheetItem, fileName, format);
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        [Command]
        public void Export(string type)
        {
            // Exports the active spreadsheet in the requested format; errors are shown in the
            // error dialog.
            Export(SpreadsheetAnalysis, SpreadsheetItem, type);
        }

        public bool CanExport(string type)
        {
            // Needs an active spreadsheet and a format argument.
            return SpreadsheetAnalysis != null && type != null;
        }

        public bool CanEditDataSource()
        {
            return SpreadsheetAnalysis != null && PermissionService.CanCreateNewSpreadsheet();
        }

        [Command]
        public void NewDataSource()
        {
            try
            {
                WizzardView view = new WizzardView(null) { WindowStartupLocation = WindowStartupLocation.CenterScreen };
                view.ShowDialog();
                // Continues only if the wizard was confirmed and produced a data source.
                if (view.DataSourceViewModel.DialogResult && view.DataSourceViewModel.DataSource != null)
                {
                    // The source starts as a Table; this is overwritten with the placement
                    // dialog's choice before it is used.
                    SpreadheetDataSource dataSource = new SpreadheetDataSource(view.DataSourceViewModel.DataSource, null, XLObjectType.Table);
                    var displayView = new ChooseDisplayModeView(view.DataSourceViewModel.DataSource, this.SpreadsheetItem == null ? "A1" : this.SpreadsheetItem.ActiveCell.GetReferenceA1());
                    if (displayView.ShowDialog() == true)
                    {
                        dataSource.XLObjectType = displayView.XLObjectType;
                        ShowWaitingRings.Show(() =>
                        {
                            RaiseAddToCurrentSheetStartRangeAction(displayView.StartingCell, dataSource, displayView.NewSheet, this.SpreadsheetItem == null);
                        });
                    }
                }
            }
            catch (NotSelectedTableException) { }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        public bool CanNewDataSource()
        {
            return PermissionService.CanCreateNewSpreadsheet();
        }

        [Command]
        public void Properties()
        {
            // Opens the properties dialog for the active record; CanProperties permits this only
            // for saved records.
            var view = new ReportPropertyView(SpreadsheetItem?.Spreadsheet, DocumentType.Spreadsheet);
            view.ShowDialog();
        }

        public bool CanProperties()
        {
            // A positive Id means the record exists in the database; unsaved spreadsheets (Id 0)
            // and an empty module return false.
            return SpreadsheetItem?.Spreadsheet?.Id > 0;
        }

        #region Pasek stanu
        public string NazwaSystemu => LocalInfo.ApplicationExeName;

        public string NazwaBazy
        {
            get
            {
                // Takes the first key present among Database, Initial Catalog and Data Source, and
                // strips any folder and extension. Example: "Data Source=reports.sqlite" gives
                // "reports". With none of these keys, the result is null.
                var builder = new DbConnectionStringBuilder { ConnectionString = LocalInfo.ConnStrDBMS };
                return builder.TryGetValue("Database", out object name) || builder.TryGetValue("Initial Catalog", out name) || builder.TryGetValue("Data Source", out name)
                    ? Path.GetFileNameWithoutExtension(name.ToString()) : null;
            }
        }

        /// <summary>
        /// Anonymous object so the status bar can bind to Name.
        /// </summary>
        public object Osoba => new { Name = PermissionService.CurentUserName };

        public string SumValue { get { return GetProperty(() => SumValue); } set { SetProperty(() => SumValue, value); } }
        public string CountValue { get { return GetProperty(() => CountValue); } set { SetProperty(() => CountValue, value); } }
        public string AverageValue { get { return GetProperty(() => AverageValue); } set { SetProperty(() => AverageValue, value); } }
        public string MinValue { get { return GetProperty(() => MinValue); } set { SetProperty(() => MinValue, value); } }
        public string MaxValue { get { return GetProperty(() => MaxValue); } set { SetProperty(() => MaxValue, value); } }
        public string NumericalValuesValue { get { return GetProperty(() => NumericalValuesValue); } set { SetProperty(() => NumericalValuesValue, value); } }
        public string StrefaKomorki { get { return GetProperty(() => StrefaKomorki); } set { SetProperty(() => StrefaKomorki, value); } }

        /// <summary>
        /// Odświeża pasek stanu według zaznaczenia w bieżącym arkuszu.
        /// </summary>
        internal void UpdateStatusBar()
        {
            // Empty cells become null and numeric cells become double. Other cell values are
            // passed as the cell value object, so they are counted as cells but not as numbers.
            CellRange selection = SpreadsheetItem?.Selection;
            SetStatusBar(selection?.GetReferenceA1(), selection?.ExistingCells.Select(x => x.Value.IsEmpty ? null : x.Value.IsNumeric ? x.Value.NumericValue : (object)x.Value));
        }

        /// <summary>
        /// Pasek stanu dla zaznaczenia: strefa komórek, licznik niepustych komórek oraz suma, średnia, minimum, maksimum i licznik wartości liczbowych.
        /// </summary>
        /// <param name="range">Adres zaznaczenia.</param>
        /// <param name="values">Wartości komórek: liczby jako double, puste jako null.</param>
        public void SetStatusBar(string range, IEnumerable<object> values)
        {
            // Null entries are dropped, so only non-empty cells count. Example: values {2.0, text,
            // null, 4.5} give Licznik: 3, Licznik liczb: 2, Suma: 6.5, Średnia: 3.25, Min: 2,
            // Maks: 4.5.
            List<object> cells = values?.Where(x => x != null).ToList() ?? new List<object>();
            List<double> numbers = cells.OfType<double>().ToList();
            bool any = numbers.Count > 0;
            StrefaKomorki = range;
            // With no non-empty cells, the counter is null and hidden. The numeric fields are
            // likewise null when there are no numbers, which also avoids calling Average, Min or
            // Max on an empty list, since those throw.
            CountValue = cells.Count > 0 ? $"Licznik: {cells.Count}" : null;
            NumericalValuesValue = any ? $"Licznik liczb: {numbers.Count}" : null;
            // The "#,##0.##" format groups thousands and shows at most two decimals, for example
            // 1234.567 → "1,234.57", with separators taken from the current culture.
            SumValue = any ? $"Suma: {numbers.Sum():#,##0.##}" : null;
            AverageValue = any ? $"Średnia: {numbers.Average():#,##0.##}" : null;
            MinValue = any ? $"Min: {numbers.Min():#,##0.##}" : null;
            MaxValue = any ? $"Maks: {numbers.Max():#,##0.##}" : null;
        }
        #endregion
    }

}
