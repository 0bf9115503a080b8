// Stand-in for DevExpress WPF Charts and the chart designer v20.2 (not served here): types and members the project uses; they do nothing.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Printing;

namespace DevExpress.Xpf.Charts
{
    public class ChartControl : Control, IPrintableControl
    {
        public object DataSource { get; set; }
        public Diagram Diagram { get; set; }
        public Legend Legend { get; set; }
        /// <summary>
        /// Saving and loading do nothing in this stub, unlike DevExpress, which writes and restores
        /// the chart's layout through the stream.
        /// </summary>
        public void SaveToStream(Stream stream) { }
        public void LoadFromStream(Stream stream) { }
    }

    public class Legend { }
    public class QualitativeScaleOptions { public bool AutoGrid { get; set; } }
    public class AxisX2D { public QualitativeScaleOptions QualitativeScaleOptions { get; set; } }

    public abstract class Diagram
    {
        public string SeriesDataMember { get; set; }
        public Series SeriesTemplate { get; set; }
    }

    public class XYDiagram2D : Diagram { public AxisX2D AxisX { get; set; } }
    public class XYDiagram3D : Diagram { }
    public class SimpleDiagram2D : Diagram { }
    public class SimpleDiagram3D : Diagram { }
    public class RadarDiagram2D : Diagram { }

    public abstract class Series : FrameworkContentElement
    {
        public static readonly DependencyProperty LabelsVisibilityProperty = DependencyProperty.Register("LabelsVisibility", typeof(bool), typeof(Series));
        public string ArgumentDataMember { get; set; }
        public string ValueDataMember { get; set; }
    }

    public class FlatGlassBar2DModel { }
    public class CircleMarker2DModel { }
    public abstract class XYSeries2D : Series { public object Model { get; set; } public object MarkerModel { get; set; } }
    public class BarSideBySideSeries2D : XYSeries2D { }
    public class BarFullStackedSeries2D : XYSeries2D { }
    public class LineSeries2D : XYSeries2D { }
    public class AreaSeries2D : XYSeries2D { }
    public class BarSideBySideSeries3D : Series { }
    public class AreaFullStackedSeries3D : Series { }
    public class PieSeries2D : Series { }
    public class FunnelSeries2D : Series { }
    public class PieSeries3D : Series { }
    public class RadarPointSeries2D : Series { }
    public class RadarLineSeries2D : Series { }
}

namespace DevExpress.Charts.Designer
{
    public enum DesignerWindowKind { Full }

    public class ChartDesigner
    {
        public ChartDesigner(DevExpress.Xpf.Charts.ChartControl chart) { }
        /// <summary>
        /// No designer window opens in this stub and the result is always false, unlike DevExpress,
        /// where the designer is shown and its dialog result is returned.
        /// </summary>
        public bool? Show(Window owner, Theme theme, DesignerWindowKind kind) => false;
    }
}
