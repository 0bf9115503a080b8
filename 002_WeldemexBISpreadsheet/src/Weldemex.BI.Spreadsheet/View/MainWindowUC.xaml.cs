/*
 * Spreadsheet user control that puts a data source's table into the workbook as a pivot table, a
 * table, a chart or plain cells. MainViewModel raises AddToCurrentSheetStartRangeAction with a
 * start cell and flags. The handler works out the target sheet and range and passes them to Add,
 * which places the object and registers the data source with the view model when an object name
 * results. The view model also receives the control's Open method, docking group and dock manager,
 * so it can drive the spreadsheet itself.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Charts;
using DevExpress.Utils;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Spreadsheet;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Framework;
using Weldemex.BI.Spreadsheet.ViewModel;
using Weldemex.BI.UserControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;

namespace Weldemex.BI.Spreadsheet.View
{
    /// <summary>
    /// Interaction logic for MainWindowUC.xaml
    /// </summary>
    public partial class MainWindowUC: System.Windows.Controls.UserControl
    {
        public static string erpConnStrDBMS = "";
        /// <summary>
        /// Uses the same fallback as MainWindow.ErpConnStrDBMS but reads this class's own static
        /// field, which the constructors here do not write.
        /// </summary>
        public static string ErpConnStrDBMS
        {
            get
            {
           
                if (string.IsNullOrWhiteSpace(erpConnStrDBMS))
                {
                    var builder = new System.Data.SqlClient.SqlConnectionStringBuilder();
                    builder.PersistSecurityInfo = false;
                    builder.MultipleActiveResultSets = true;
                    builder.DataSource = "sqlserver.example";
                    builder.InitialCatalog = "erp_database";
                    builder.IntegratedSecurity = false;
                    if (!builder.IntegratedSecurity)
                    {
                        builder.PersistSecurityInfo = true;
                        builder.UserID = "<user>";
                        builder.Password = "<password>";
                    }
                    return builder.ToString();
                }
                else
                    return erpConnStrDBMS;
            }
        }

        private void MainWindowUC_Loaded(object sender, RoutedEventArgs e)
        {
            // Hands the spreadsheet control's layout group and dock manager to the view model. The
            // Loaded event later assigns the same references again.
            this.viewModel.Group = Spreadsheet.group;
            this.viewModel.DockManager = Spreadsheet.dockManager;
        }

       

        public MainViewModel viewModel = null;
        /// <summary>
        /// The chained constructor runs first, so the view model exists before the string is stored
        /// in MainWindow's static field, which MainWindow.ErpConnStrDBMS then returns.
        /// </summary>
        public MainWindowUC(string erpConnStrDBMS, Action closeArkusze) : this(closeArkusze)
        {
            MainWindow.erpConnStrDBMS = erpConnStrDBMS;
        }

        public MainWindowUC(Action closeArkusze)
        {
            InitializeComponent();
            viewModel = new MainViewModel(closeArkusze);
            this.DataContext = this.viewModel;
            // This subscription is the path by which data chosen in the view model reaches the
            // sheet, so it must be in place before the view model raises the action.
            viewModel.AddToCurrentSheetStartRangeAction += new Action<string, SpreadheetDataSource, bool, bool>(ViewModel_AddToCurrentSheetStartRangeAction);
            this.Loaded += MainWindowUC_Loaded;
            // główne okno wywołuje Open przed pokazaniem zakładki
            MainWindowUC_Loaded(this, null);
            // Lets the view model open files through the spreadsheet control.
            viewModel.OpenInView = Spreadsheet.Open;
        }


        private void ViewModel_AddToCurrentSheetStartRangeAction(string cell, SpreadheetDataSource DataSource, bool AddNew, bool newFile)
        {
            // The new document is opened first so that the active worksheet read below belongs to
            // it.
            if (newFile) this.Spreadsheet.OpenNew();
            Worksheet sheet = this.Spreadsheet.SpreadsheetItem.ActiveWorksheet;
            // sheet resolves the cell address, while displaySheet receives the output: the active
            // sheet, or a newly added one when AddNew is set.
            Worksheet displaySheet = this.Spreadsheet.SpreadsheetItem.ActiveWorksheet;
            if (AddNew) displaySheet = this.Spreadsheet.SpreadsheetItem.Document.Worksheets.Add();
            var dt = DataSource.GetDataTable();
            // The range starts at the given cell and spans one column per data column. It spans
            // one row more than the data rows, for the header row Add imports. For cell "B3" and a
            // table with 4 columns and 10 rows, FromLTRB(1, 2, 4, 12) gives B3:E13.
            Add(dt, sheet, displaySheet.Range.FromLTRB(sheet.Cells[cell].ColumnIndex, sheet.Cells[cell].RowIndex, dt.Columns.Count + sheet.Cells[cell].ColumnIndex - 1, dt.Rows.Count + sheet.Cells[cell].RowIndex), newFile, DataSource, displaySheet);
        }

        

        private void Add(DataTable dt, Worksheet sheet, CellRange displayRange, bool newFile, SpreadheetDataSource dataSource, Worksheet displaySheet = null)
        {
            // Called without a display sheet, the data goes to a freshly added worksheet.
            if (displaySheet == null) displaySheet = this.Spreadsheet.SpreadsheetItem.Document.Worksheets.Add();
            var options = new ExternalDataSourceOptions();
            options.ImportHeaders = true;
            // Headers are imported as the first row, and hidden rows are skipped, for every object
            // type.
            options.SkipHiddenRows = true;
            var objectType = dataSource.XLObjectType;
            try
            {
                if (objectType == XLObjectType.Pivot)
                {
                    //PIVOT
                    Worksheet ws = this.Spreadsheet.SpreadsheetItem.Document.Worksheets.Add();
                    // The name is one more than the highest number that follows "PivotTable" in
                    // any pivot name in the workbook; remainders that are not integers are
                    // ignored. With PivotTable1, PivotTable3 and Sales present, max is 3 and the
                    // name becomes PivotTable4. With none present it stays PivotTable1.
                    var name = "PivotTable1";
                    List<string> list = ws.Workbook.Worksheets.SelectMany(x => x.PivotTables).Select(x => x.Name.Replace("PivotTable","").Trim()).ToList();
                    if(list.Count > 0)
                    {
                        int max = 0;
                        foreach(var itemList in list)
                        {
                            if(int.TryParse(itemList, out int res))
                            {
                                if (res > max) max = res;
                            }
                        }
                        name = "PivotTable" + (max + 1).ToString();
                    }

                    // The table is bound at A1 of a helper sheet. The pivot on displaySheet uses
                    // that bound range as its source and displayRange as its location.
                    WorksheetDataBinding dataBinding = ws.DataBindings.BindToDataSource(dt, ws.Range["A1"], options);
                    var pivotTable = displaySheet.PivotTables.Add(dataBinding.Range, displayRange, name);
                    // The pivot's name becomes the data source's object name, which later decides
                    // whether the data source is registered.
                    dataSource.ObjectName = pivotTable.Name;
                    
                    // Worksheet names must be unique within a workbook, so a sheet that already
                    // has the pivot's name is removed before the helper sheet takes that name.
                    var toRemove = ws.Workbook.Worksheets.FirstOrDefault(x => x.Name == pivotTable.Name);
                    if (toRemove != null) ws.Workbook.Worksheets.Remove(toRemove);
                    ws.Name = name;
                    // The binding is dropped and the helper sheet hidden, leaving only the pivot
                    // in view. Then the display sheet is made active and its first target cell
                    // selected.
                    ws.DataBindings.Remove(dataBinding);
                    ws.VisibilityType = WorksheetVisibilityType.Hidden;
                    displaySheet.Workbook.Worksheets.ActiveWorksheet = displaySheet;
                    this.Spreadsheet.SpreadsheetItem.SelectedCell = displayRange[0];
                }
                else if (objectType == XLObjectType.Normal)
                {
                    //TABELA
                    var tb = displaySheet.DataBindings.BindTableToDataSource(dt, displaySheet.Range.Parse(displayRange.GetReferenceA1()), options);
               
                    // The table was bound at displayRange's A1 address re-parsed on displaySheet,
                    // so it lands on that sheet even when displayRange came from another
                    // worksheet. Its table name becomes the object name, and the binding is
                    // removed afterwards.
                    dataSource.ObjectName = tb.Table.Name;
                    displaySheet.DataBindings.Remove(tb);
                }
                else if (objectType == XLObjectType.Chart)
                {        //WYKRES
                    displaySheet.Visible = true;
                    // The helper sheet is added through sheet's workbook. The chart name follows
                    // the same highest-number-plus-one rule, with the prefix "Chart".
                    Worksheet ws = sheet.Workbook.Worksheets.Add();
                    var name = "Chart1";
                    List<string> list = ws.Workbook.Worksheets.SelectMany(x => x.Charts).Select(x => x.Name.Replace("Chart", "").Trim()).ToList();
                    if (list.Count > 0)
                    {
                        int max = 0;
                        foreach (var itemList in list)
                        {
                            if (int.TryParse(itemList, out int res))
                            {
                                if (res > max) max = res;
                            }
                        }
                        name = "Chart" + (max + 1).ToString();
                    }

                    WorksheetDataBinding dataBinding = ws.DataBindings.BindToDataSource(dt, ws.Range["A1"], options);
                    var range = dataBinding.Range;
                    // The chart is a 100% stacked column chart over the helper sheet's bound
                    // range, anchored at the first cell of displayRange.
                    var chart = displaySheet.Charts.Add(ChartType.ColumnFullStacked, dataBinding.Range);
                    chart.TopLeftCell = displayRange[0];
                    chart.Name = name;
                    dataSource.ObjectName = chart.Name;
                    // As with pivots, a sheet with a clashing name is removed, then the helper
                    // sheet is renamed, unbound and hidden.
                    var toRemove = ws.Workbook.Worksheets.FirstOrDefault(x => x.Name == chart.Name);
                    if (toRemove != null) ws.Workbook.Worksheets.Remove(toRemove);
                    ws.Name = name;
                    ws.DataBindings.Remove(dataBinding);
                    ws.VisibilityType = WorksheetVisibilityType.Hidden;
                    displaySheet.Workbook.Worksheets.ActiveWorksheet = displaySheet;
                }
                else if (objectType == XLObjectType.CellsOnly)
                {   //POLA
                    // Plain cells are written straight into displayRange and left unbound. This
                    // branch sets no object name, so registration below depends on what ObjectName
                    // already held.
                    WorksheetDataBinding dataBinding = displaySheet.DataBindings.BindToDataSource(dt, displayRange, options);
                    displaySheet.DataBindings.Remove(dataBinding);
                }
                
                // The data source is registered only when its object name is non-blank. For any
                // other object type nothing is placed and ObjectName stays as it was.
                if (!string.IsNullOrWhiteSpace(dataSource.ObjectName))
                {
                    viewModel.AddDataSource(dataSource);
                }
              
            }
            catch (Exception ex)
            {
                // The error is logged here and then rethrown, so the caller still sees the
                // failure.
                Log.Error(ex);
                throw ex;
            }
        }

       
    }
}
