// Stands in for the Telerik chart views for Xamarin.Android: the cartesian chart holding axes, series (data points made from their data), behaviours and renderers; a draw lays out plain slots and runs the label renderers on the canvas, nothing else is drawn.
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

        /// <summary>The texts the series' label renderers and the category axis's label renderer drew at the last draw (for hosts and tests).</summary>
        public IReadOnlyList<string> DrawnLabels { get; private set; } = new List<string>();
        public IReadOnlyList<string> DrawnAxisLabels { get; private set; } = new List<string>();

        /// <summary>
        /// Lays out plain proportional slots (a column per category on the horizontal axis, its labels under the plot, bars from
        /// zero or stacked on the series before them), then has the label renderers measure and draw: the series' labels, then the axis's.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            var bars = Series.OfType<BarSeries>().ToList();
            var axis = HorizontalAxis;
            var labels = bars.SelectMany(s => s.DataPoints).Where(p => p.Category != null).GroupBy(p => p.Category.ToString())
                .Select((g, i) => new AxisLabelModel(g.First().Category) { IndexInParent = i }).ToList();
            var column = labels.ToDictionary(l => l.Content.ToString(), l => l.IndexInParent);
            var showAxis = axis != null && axis.ShowLabels && axis.LabelRenderer != null;
            var sizes = labels.Select(l => showAxis ? axis.LabelRenderer.MeasureLabel(l, l.Content) : new RadSize(0, 0)).ToList();

            double width = Width > 0 ? Width : Resources.DisplayMetrics.WidthPixels, height = Height > 0 ? Height : width / 2;
            var band = sizes.Select(z => z.Height).DefaultIfEmpty(0).Max() + (axis?.LabelMargin ?? 0);
            var plot = height - band;
            var columnWidth = labels.Count == 0 ? 0 : width / labels.Count;
            var stacked = new double[labels.Count];
            var bases = new List<(BarSeries Series, CategoricalDataPoint Point, int Column, double From)>();
            foreach (var series in bars)
                foreach (var point in series.DataPoints.Where(p => p.Category != null))
                {
                    var i = column[point.Category.ToString()];
                    var stack = series.CombineMode == ChartSeriesCombineMode.Stack;
                    bases.Add((series, point, i, stack ? stacked[i] : 0));
                    if (stack) stacked[i] += point.Value;
                }
            var highest = bases.Select(b => b.From + b.Point.Value).DefaultIfEmpty(0).Max();
            var scale = highest > 0 ? plot / highest : 0;
            foreach (var (series, point, i, from) in bases)
            {
                var barWidth = series.MaxBarWidth > 0 ? System.Math.Min(series.MaxBarWidth, columnWidth * 0.6) : columnWidth * 0.6;
                point.LayoutSlot = new RadRect(i * columnWidth + (columnWidth - barWidth) / 2, plot - (from + point.Value) * scale, barWidth, point.Value * scale);
            }
            foreach (var label in labels)
                label.LayoutSlot = new RadRect(label.IndexInParent * columnWidth, plot + (axis?.LabelMargin ?? 0), columnWidth, sizes[label.IndexInParent].Height);

            var start = canvas.Calls.Count;
            foreach (var series in bars.Where(b => b.ShowLabels && b.LabelRenderer != null))
                foreach (var point in series.DataPoints)
                    series.LabelRenderer.RenderLabel(canvas, point);
            var middle = canvas.Calls.Count;
            if (showAxis)
                foreach (var label in labels)
                    axis.LabelRenderer.RenderLabel(canvas, label);
            DrawnLabels = Texts(canvas, start, middle);
            DrawnAxisLabels = Texts(canvas, middle, canvas.Calls.Count);
        }

        static List<string> Texts(Canvas canvas, int from, int to) =>
            canvas.Calls.Skip(from).Take(to - from).Where(c => c.StartsWith("DrawText ")).Select(c => c.Substring(9, c.LastIndexOf(' ') - 9)).ToList();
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
