// Stand-in for DevExpress Data / PivotGrid core v20.2 (not served here): types and members the project uses; they do nothing.
namespace DevExpress.Data.Filtering
{
    public abstract class CriteriaOperator
    {
        public static CriteriaOperator Parse(string criteria) => null;
        public static CriteriaOperator Parse(string criteria, params object[] parameters) => null;
    }
}

namespace DevExpress.Utils
{
    // The namespace is imported (009 FilterMeasures); no type of it is used yet.
    internal static class NamespaceAnchor { }
}

namespace DevExpress.XtraPivotGrid
{
    public enum PivotSummaryFilterMode { AnyRowAndAnyColumn, RowAndColumnPairs }

    public class PivotGridFieldBase
    {
        public string HeaderDisplayText { get; set; }
        public PivotSummaryFilter SummaryFilter { get; } = new PivotSummaryFilter();
    }

    public class PivotSummaryFilter
    {
        public object StartValue { get; set; }
        public object EndValue { get; set; }
        public PivotSummaryFilterMode Mode { get; set; }
        public PivotGridFieldBase RowField { get; set; }
        public PivotGridFieldBase ColumnField { get; set; }
    }
}
