/*
 * Wraps a chart control defined in XAML and exposes it through a property.
 */
using DevExpress.Xpf.Charts;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Adhoc.UserControls
{
    /// <summary>
    /// Interaction logic for ChartXY3D.xaml
    /// </summary>
    public partial class ChartXY3D : UserControl
    {

        public ChartXY3D()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the XAML element named Chart.
        /// </summary>
        public ChartControl MyProperty => Chart;
    }
}
