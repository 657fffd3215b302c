// Stand-in for LiveCharts 0.9.7 and LiveCharts.Wpf 0.9.7, which the package feed here does not
// serve. It draws nothing: it holds only the members that src/MainWindow.xaml.cs calls, so the
// program builds and runs without the real chart library. Windows builds take the real package.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace LiveCharts
{
    public class ChartValues<T> : List<T>
    {
    }

    public class ChartPoint
    {
        public double X { get; set; }

        public double Y { get; set; }
    }
}

namespace LiveCharts.Defaults
{
    public class ObservablePoint
    {
        public double X { get; set; }

        public double Y { get; set; }

        public ObservablePoint(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }
    }
}

namespace LiveCharts.Configurations
{
}

namespace LiveCharts.Definitions.Charts
{
}

namespace LiveCharts.Wpf
{
    public class CartesianChart : Control
    {
        public List<Series> Series { get; } = new List<Series>();

        public List<Axis> AxisX { get; } = new List<Axis>();

        public List<Axis> AxisY { get; } = new List<Axis>();
    }

    public class Series
    {
        public IList Values { get; set; }

        public Func<ChartPoint, string> LabelPoint { get; set; }

        public bool DataLabels { get; set; }

        public Brush Fill { get; set; }
    }

    public class ColumnSeries : Series
    {
    }

    public class ScatterSeries : Series
    {
    }

    public class Axis
    {
        public string Title { get; set; }

        public IList<string> Labels { get; set; }

        public Separator Separator { get; set; }

        public List<AxisSection> Sections { get; } = new List<AxisSection>();

        public double MinValue { get; set; }

        public double MaxValue { get; set; }
    }

    public class Separator
    {
        public bool IsEnabled { get; set; }
    }

    public class AxisSection
    {
        public double Value { get; set; }

        public object ToolTip { get; set; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }
    }
}
