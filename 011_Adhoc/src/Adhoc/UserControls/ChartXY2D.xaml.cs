/*
 * Hosts a chart control whose data source is taken from the given pivot grid's chart data, so the
 * chart follows the pivot layout.
 */
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.PivotGrid;
using System.Windows.Controls;

namespace Weldemex.BI.Adhoc.UserControls
{
    /// <summary>
    /// Interaction logic for ChartXY2D.xaml
    /// </summary>
    public partial class ChartXY2D : UserControl, IChartPanelBase
    {
        
        public ChartXY2D(PivotGridControl Pivot)
        {

            InitializeComponent();
            // A null pivot throws here, because its ChartDataSource is read at construction.
            Chart.DataSource = Pivot.ChartDataSource;
        }

        public ChartControl Chart { get => ChartControl; }
    }
}
