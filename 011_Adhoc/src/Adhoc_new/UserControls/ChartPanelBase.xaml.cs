/*
 * Abstract WPF user control for chart panels that exposes a bindable Pivot property holding a
 * PivotGridControl, null by default. Each subclass must supply its own ChartControl through the
 * Chart property.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.PivotGrid;

namespace Weldemex.BI.Adhoc.UserControls
{
    public abstract partial class ChartPanelBase : UserControl
    {
        public ChartPanelBase()
        {
            InitializeComponent();
        }
        public static readonly DependencyProperty PivotProperty = DependencyProperty.Register("Pivot", typeof(PivotGridControl), typeof(ChartPanelBase), new PropertyMetadata(null));
        public PivotGridControl Pivot
        {
            get { return (PivotGridControl)GetValue(PivotProperty); }
            set { SetValue(PivotProperty, value); }
        }
        public abstract ChartControl Chart { get; }
    }
}
