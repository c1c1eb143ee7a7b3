// Replacement of the gauge, chart and window controls that the page names. Nothing is drawn: a
// control holds its values, and the host's text screen shows them.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.Charting;

namespace Telerik.Windows.Controls
{
    public class RadGauge : ContentControl
    {
    }

    public class RadWindow : ContentControl
    {
        public object Header { get; set; }

        public bool IsOpen { get; private set; }

        public void ShowDialog()
        {
            // This only marks the window open, so its header and elements join the text screen.
            // Nothing appears and no other control is blocked, unlike the Telerik window, which
            // shows as a modal dialog.
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }

        // The window and its elements show only while it is open.
        internal override bool IsShown => IsOpen;

        internal override string Render()
        {
            return Header?.ToString();
        }
    }

    public class RadChart : FrameworkElement
    {
        public ChartDefaultView DefaultView { get; } = new ChartDefaultView();

        // A line for each series: its label, point count and last value.
        internal override string Render()
        {
            return string.Join("\n", DefaultView.ChartArea.DataSeries.Select(series =>
                series.Label + ": " + series.Count + " points" + (series.Count > 0 ? ", last " + series[series.Count - 1].YValue : "")));
        }
    }

    public class ChartDefaultView
    {
        public ChartArea ChartArea { get; } = new ChartArea();
    }

    public class ChartArea
    {
        public AxisX AxisX { get; } = new AxisX();

        public bool EnableAnimations { get; set; }

        public List<DataSeries> DataSeries { get; } = new List<DataSeries>();
    }

    public class AxisX
    {
        public bool IsDateTime { get; set; }

        public string DefaultLabelFormat { get; set; }
    }
}

namespace Telerik.Windows.Controls.Charting
{
    public class DataSeries : Collection<DataPoint>
    {
        public string Label { get; set; }

        public SeriesDefinition Definition { get; set; }
    }

    public class DataPoint
    {
        public bool IsDateTime { get; set; }

        public double XValue { get; set; }

        public double YValue { get; set; }
    }

    public class SeriesDefinition
    {
        public bool ShowItemLabels { get; set; }

        public bool ShowItemToolTips { get; set; }

        public SeriesAppearance Appearance { get; } = new SeriesAppearance();
    }

    public class LineSeriesDefinition : SeriesDefinition
    {
        public bool ShowPointMarks { get; set; }
    }

    public class SeriesAppearance
    {
        public double StrokeThickness { get; set; }
    }
}

namespace Telerik.Windows.Controls.Gauges
{
    public class RadialGauge : ContentControl
    {
    }

    public class LinearGauge : ContentControl
    {
    }

    public class ScaleLabel
    {
        public Brush Foreground { get; set; }
    }

    public class GaugeScale : FrameworkElement
    {
        public double Min { get; set; }

        public double Max { get; set; }

        public double MajorTickStep { get; set; }

        public int MajorTicks { get; set; }

        public int MiddleTicks { get; set; }

        public int MinorTicks { get; set; }

        public ScaleLabel Label { get; } = new ScaleLabel();

        public List<Indicator> Indicators { get; } = new List<Indicator>();

        public List<RadialRange> Ranges { get; } = new List<RadialRange>();

        internal override string Render()
        {
            return Min + ".." + Max;
        }
    }

    public class RadialScale : GaugeScale
    {
        public double StartAngle { get; set; }

        public double SweepAngle { get; set; }
    }

    public class LinearScale : GaugeScale
    {
    }

    public class RadialRange : FrameworkElement
    {
        public double Min { get; set; }

        public double Max { get; set; }

        internal override string Render()
        {
            return Min + ".." + Max;
        }
    }

    // A needle, marker or bar: shows a Value on its scale, which a Storyboard can set.
    public class Indicator : FrameworkElement
    {
        public double Value { get; set; }

        internal override string Render()
        {
            return Value.ToString();
        }
    }

    public class Needle : Indicator
    {
    }

    public class Marker : Indicator
    {
    }

    public class LinearBar : Indicator
    {
    }
}
