/*
 * Enumerates tab choices, the panels a pivot control can show or hide, and selected-control kinds.
 */
namespace Weldemex.BI.Adhoc.UserControls {
    public enum SelectedTab {
        Tab, Chart, None
    }

    public enum GridsFromPivotUC {
        Pivot, Table, Chart2D, Chart3D, PieChart2D, PieChart3D, RadarChart2D, Detalis, Parameters
    }

    public enum SelectedControlType {
        None, Pivot, Table, DetailsTable, Chart
    }

}
