// Stand-in for the DevExpress Spreadsheet API v20.2 (DevExpress.Spreadsheet, not served here): the types and members the
// spreadsheet module (002) uses. The document model is interfaces, as in DevExpress; nothing here computes anything.
using System.Collections.Generic;
using DevExpress.Spreadsheet.Charts;

namespace DevExpress.Spreadsheet
{
    public interface CellRange
    {
        Worksheet Worksheet { get; }
        int ColumnIndex { get; }
        int RowIndex { get; }
        Cell this[int index] { get; }
        CellValue Value { get; }
        IEnumerable<Cell> ExistingCells { get; }
        bool Contains(CellRange range);
        string GetReferenceA1();
    }
    public interface Cell : CellRange { }

    /// <summary>
    /// No property here has a setter or initializer, so every CellValue reads IsEmpty false,
    /// IsNumeric false and NumericValue 0 in this stub, unlike DevExpress, where they reflect the
    /// value the cell holds.
    /// </summary>
    public class CellValue
    {
        public bool IsEmpty { get; }
        public bool IsNumeric { get; }
        public double NumericValue { get; }
    }

    public interface IRangeProvider
    {
        CellRange this[string reference] { get; }
        CellRange FromLTRB(int left, int top, int right, int bottom);
        CellRange Parse(string reference);
    }
    public interface CellCollection { Cell this[string reference] { get; } }

    public enum WorksheetVisibilityType { Visible, Hidden }

    public interface Worksheet
    {
        string Name { get; set; }
        bool Visible { get; set; }
        WorksheetVisibilityType VisibilityType { get; set; }
        IWorkbook Workbook { get; }
        IRangeProvider Range { get; }
        CellCollection Cells { get; }
        TableCollection Tables { get; }
        PivotTableCollection PivotTables { get; }
        ChartCollection Charts { get; }
        Chart SelectedChart { get; }
        WorksheetDataBindingCollection DataBindings { get; }
        CellRange GetUsedRange();
        void Clear(CellRange range);
    }

    public interface WorksheetCollection : IEnumerable<Worksheet>
    {
        Worksheet ActiveWorksheet { get; set; }
        Worksheet Add();
        void Remove(Worksheet worksheet);
    }

    public class ExternalDataSourceOptions
    {
        public bool ImportHeaders { get; set; }
        public bool SkipHiddenRows { get; set; }
    }

    public interface WorksheetDataBinding { CellRange Range { get; } }
    public interface WorksheetTableDataBinding : WorksheetDataBinding { Table Table { get; } }

    public interface WorksheetDataBindingCollection
    {
        WorksheetDataBinding BindToDataSource(object dataSource, CellRange topLeft, ExternalDataSourceOptions options);
        WorksheetTableDataBinding BindTableToDataSource(object dataSource, CellRange topLeft, ExternalDataSourceOptions options);
        void Remove(WorksheetDataBinding binding);
    }

    public interface TableStyle { }
    public interface TableColumn { string Name { get; } int Index { get; } }
    public interface TableColumnCollection : IEnumerable<TableColumn> { TableColumn this[int index] { get; } }

    public interface Table
    {
        string Name { get; set; }
        CellRange Range { get; }
        TableColumnCollection Columns { get; }
        TableAutoFilter AutoFilter { get; }
        TableStyle Style { get; set; }
        bool ShowHeaders { get; set; }
        bool ShowTotals { get; set; }
        bool ShowTableStyleColumnStripes { get; set; }
        bool ShowTableStyleFirstColumn { get; set; }
        bool ShowTableStyleLastColumn { get; set; }
        bool ShowTableStyleRowStripes { get; set; }
        void Delete();
    }
    public interface TableCollection : IEnumerable<Table> { Table Add(CellRange range, bool hasHeaders); }

    public interface PivotLocation { CellRange Range { get; } }
    public interface PivotCache { void Refresh(); }
    public interface PivotTable
    {
        string Name { get; }
        PivotLocation Location { get; }
        PivotCache Cache { get; }
        void ChangeDataSource(CellRange sourceRange);
    }
    public interface PivotTableCollection : IEnumerable<PivotTable> { PivotTable Add(CellRange sourceRange, CellRange location, string name); }

    public enum FilterType { None, Values, Top10, CustomFilter, FilterCriteria, DynamicFilter }
    /// <summary>
    /// Top10Type, FilterComparisonOperator and DynamicFilterType have no members in this stub,
    /// unlike the DevExpress enums, which name the filter kinds, so a cast or default value is the
    /// only value code can pass.
    /// </summary>
    public enum Top10Type { }
    public enum FilterComparisonOperator { }
    public enum DynamicFilterType { }

    public class FilterValue { }
    public class DateGrouping { }

    public interface CustomFilter
    {
        FilterValue FirstCriteria { get; }
        FilterComparisonOperator FirstCriteriaOperator { get; }
        FilterValue SecondCriteria { get; }
        FilterComparisonOperator SecondCriteriaOperator { get; }
        bool CriterionAnd { get; }
    }
    public interface FilterCriteria
    {
        IList<string> Filters { get; }
        IList<DateGrouping> DateGroupings { get; }
    }

    public interface AutoFilterColumn
    {
        FilterType FilterType { get; }
        Top10Type Top10Type { get; }
        double Top10Value { get; }
        CustomFilter CustomFilter { get; }
        FilterCriteria FilterCriteria { get; }
        DynamicFilterType DynamicFilterType { get; }
        void ApplyTop10Filter(Top10Type type, double value);
        void ApplyCustomFilter(FilterValue criteria, FilterComparisonOperator criteriaOperator);
        void ApplyCustomFilter(FilterValue firstCriteria, FilterComparisonOperator firstOperator, FilterValue secondCriteria, FilterComparisonOperator secondOperator, bool criterionAnd);
        void ApplyFilterCriteria(IList<string> filters, IList<DateGrouping> dateGroupings);
        void ApplyDynamicFilter(DynamicFilterType type);
    }
    public interface AutoFilterColumnCollection { int Count { get; } AutoFilterColumn this[int index] { get; } }

    public interface SortCondition { int ColumnIndex { get; } bool Descending { get; } }
    public interface SortState { IList<SortCondition> Conditions { get; } void Sort(int columnIndex, bool descending); }
    public interface TableAutoFilter { SortState SortState { get; } AutoFilterColumnCollection Columns { get; } }
}

namespace DevExpress.Spreadsheet.Charts
{
    public enum ChartType { ColumnFullStacked }

    public interface Chart
    {
        string Name { get; set; }
        DevExpress.Spreadsheet.Cell TopLeftCell { get; set; }
        void SelectData(DevExpress.Spreadsheet.CellRange range);
    }
    public interface ChartCollection : IEnumerable<Chart> { Chart Add(ChartType type, DevExpress.Spreadsheet.CellRange range); }
}

namespace DevExpress.Utils.Commands
{
    public abstract class Command { public virtual void Execute() { } }
}

namespace DevExpress.XtraSpreadsheet.Commands
{
    public enum SpreadsheetCommandId { FileQuickPrint }
    public class SpreadsheetCommand : DevExpress.Utils.Commands.Command { }
}

namespace DevExpress.XtraSpreadsheet.Services
{
    public interface ISparklineImageService { }
}
