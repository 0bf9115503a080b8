/*
 * Internal contract for panels that expose their ChartControl through Chart.
 */
using DevExpress.Xpf.Charts;

namespace Weldemex.BI.Adhoc.UserControls {
    interface IChartPanelBase {
        ChartControl Chart { get; }
    }
}
