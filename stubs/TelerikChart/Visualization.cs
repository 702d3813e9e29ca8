// Stands in for the Telerik chart views for Xamarin.Android: the cartesian chart holding axes, series (data points made from their data), behaviours and renderers; nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Widget;
using Com.Telerik.Android.Common.Math;
using Com.Telerik.Widget.Chart.Engine.Axes;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Engine.ElementTree;
using Com.Telerik.Widget.Chart.Engine.Scales;
using Com.Telerik.Widget.Chart.Engine.Series.Combination;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Visualization.Common.Legends;
using Com.Telerik.Widget.Chart.Visualization.Common.Renderers;
using BarSeries = Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.BarSeries;

namespace Com.Telerik.Widget.Chart.Visualization.Common
{
    public class PresenterCollection<T> : Java.Lang.Object, IEnumerable<T> where T : class
    {
        readonly List<T> _items = new List<T>();
        readonly RadChartViewBase _owner;

        internal PresenterCollection(RadChartViewBase owner) => _owner = owner;

        public int Size() => _items.Count;
        public T Get(int index) => _items[index];

        public void Add(T item)
        {
            _items.Add(item);
            if (item is ChartSeries s) s.Chart = _owner;
            if (item is ChartBehavior b) b.Chart = _owner;
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    public abstract class RadChartViewBase : FrameLayout, Primitives.Legend.ILegendInfoProvider
    {
        protected RadChartViewBase(Context context) : base(context)
        {
            Series = new PresenterCollection<ChartSeries>(this);
            Behaviors = new PresenterCollection<ChartBehavior>(this);
        }

        public PresenterCollection<ChartSeries> Series { get; }
        public PresenterCollection<ChartBehavior> Behaviors { get; }

        public IList<LegendItem> LegendInfos => Series.Where(s => s.IsVisibleInLegend)
            .Select(s => new LegendItem(s.LegendTitle, s is BarSeries b ? b.FillColor : 0)).ToList();

        /// <summary>A user's tap on a data point.</summary>
        public void TapDataPoint(DataPoint point)
        {
            foreach (var behavior in Behaviors) behavior.OnTap(point);
        }
    }

    public abstract class ChartSeries : Java.Lang.Object
    {
        public RadChartViewBase Chart { get; internal set; }
        public bool ShowLabels { get; set; }
        public bool CanApplyPalette { get; set; } = true;
        public bool IsVisibleInLegend { get; set; } = true;
        public string LegendTitle { get; set; }
        public int LabelTextColor { get; set; }
        public BaseLabelRenderer LabelRenderer { get; set; }
    }

    public abstract class Axis : Java.Lang.Object
    {
        public bool ShowLabels { get; set; } = true;
        public bool ShowLine { get; set; } = true;
        public int LabelTextColor { get; set; }
        public int LineColor { get; set; }
        public float LabelMargin { get; set; }
        public float LabelSize { get; set; }
    }

    public abstract class CartesianAxis : Axis
    {
        public CartesianAxisLabelRenderer LabelRenderer { get; set; }
    }
}

namespace Com.Telerik.Widget.Chart.Visualization.Common.Legends
{
    public class LegendItem(string title, int fillColor) : Java.Lang.Object
    {
        public string Title { get; } = title;
        public int FillColor { get; } = fillColor;
    }
}

namespace Com.Telerik.Widget.Chart.Visualization.Common.DataPointComponents.PointVisualizationComponents
{
    // The app imports this namespace; it calls nothing in it.
    public enum PointShape { Rectangle }
}

namespace Com.Telerik.Widget.Chart.Visualization.Common.Renderers
{
    public abstract class BaseLabelRenderer(ChartSeries owner) : Java.Lang.Object
    {
        public ChartSeries Owner { get; } = owner;

        public abstract void RenderLabel(Canvas canvas, ChartNode relatedLabelNode);
    }

    public abstract class CartesianAxisLabelRenderer(CartesianAxis axis) : Java.Lang.Object
    {
        public CartesianAxis Owner { get; } = axis;
        public TextPaint LabelPaint { get; } = new TextPaint();

        public abstract void RenderLabel(Canvas canvas, ChartNode dataPoint);
        public abstract RadSize MeasureLabel(AxisLabelModel label, Java.Lang.Object content);
    }
}

namespace Com.Telerik.Widget.Chart.Visualization.CartesianChart
{
    public class RadCartesianChartView : Common.RadChartViewBase
    {
        public RadCartesianChartView(Context context) : base(context) { }

        public Common.CartesianAxis VerticalAxis { get; set; }
        public Common.CartesianAxis HorizontalAxis { get; set; }
    }
}

namespace Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes
{
    public class LinearAxis : Common.CartesianAxis
    {
        public double MajorStep { get; set; }
    }

    public class CategoricalAxis : Common.CartesianAxis { }
}

namespace Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical
{
    public class BarSeries : Common.ChartSeries
    {
        Java.Lang.Object _data;

        public DataPointBinding ValueBinding { get; set; }
        public DataPointBinding CategoryBinding { get; set; }
        public float StrokeWidth { get; set; }
        public int FillColor { get; set; }
        public int StrokeColor { get; set; }
        public int SelectedFillColor { get; set; }
        public float MaxBarWidth { get; set; }
        public ChartSeriesCombineMode CombineMode { get; set; }
        public IList<CategoricalDataPoint> DataPoints { get; private set; } = new List<CategoricalDataPoint>();

        public Java.Lang.Object Data
        {
            get => _data;
            set
            {
                _data = value;
                DataPoints = ((value as IEnumerable)?.OfType<Java.Lang.Object>() ?? Enumerable.Empty<Java.Lang.Object>()).Select((item, i) => new CategoricalDataPoint
                {
                    DataItem = item,
                    IndexInParent = i,
                    Value = double.TryParse(ValueBinding?.GetValue(item)?.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var v) ? v : 0,
                    Category = CategoryBinding?.GetValue(item),
                }).ToList();
            }
        }
    }
}
