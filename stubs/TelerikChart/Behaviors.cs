// Stands in for Telerik UI for Xamarin.Android chart behaviours, animations and legend: point selection with its listener, animations kept as settings (no frames), the legend's items.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Visualization.Common;
using Com.Telerik.Widget.Chart.Visualization.Common.Legends;

namespace Com.Telerik.Widget.Chart.Visualization.Behaviors
{
    public enum ChartSelectionMode { None, Single }

    public abstract class ChartBehavior : Java.Lang.Object
    {
        public RadChartViewBase Chart { get; internal set; }

        internal virtual void OnTap(DataPoint point) { }
    }

    public interface IChartSelectionChangeListener : IJavaObject
    {
        void OnSelectionChanged(ChartSelectionContext context);
    }

    public class ChartSelectionContext(DataPoint selected) : Java.Lang.Object
    {
        public DataPoint SelectedDataPoint() => selected;
    }

    /// <summary>Selects a tapped data point (one at a time) and tells its listener.</summary>
    public class ChartSelectionBehavior : ChartBehavior
    {
        IChartSelectionChangeListener _listener;

        public ChartSelectionMode DataPointsSelectionMode { get; set; } = ChartSelectionMode.Single;
        public ChartSelectionMode SeriesSelectionMode { get; set; } = ChartSelectionMode.None;

        public void SetSelectionChangeListener(IChartSelectionChangeListener listener) => _listener = listener;

        internal override void OnTap(DataPoint point)
        {
            if (DataPointsSelectionMode == ChartSelectionMode.None || point == null) return;
            foreach (var other in Chart.Series.OfType<CartesianChart.Series.Categorical.BarSeries>().SelectMany(s => s.DataPoints)) other.IsSelected = false;
            point.IsSelected = true;
            _listener?.OnSelectionChanged(new ChartSelectionContext(point));
        }
    }
}

namespace Com.Telerik.Widget.Chart.Visualization.Behaviors.Animations
{
    public enum ChartAnimationSequenceMode { Concurrent }

    public abstract class ChartAnimation(ChartSeries series) : Java.Lang.Object
    {
        public ChartSeries Series { get; } = series;
        public long Duration { get; set; } = 500;
        public long InitialDelay { get; set; }
    }

    public class ChartFadeAnimation(ChartSeries series) : ChartAnimation(series)
    {
        public float StartOpacity { get; set; }
    }

    public class ChartTranslateAnimation(ChartSeries series) : ChartAnimation(series)
    {
        public float StartY { get; private set; }

        public void SetStartY(float y) => StartY = y;
    }

    public class ChartAnimationGroup(ChartSeries series) : ChartAnimation(series)
    {
        public ChartAnimationSequenceMode SequenceMode { get; private set; }
        public List<ChartAnimation> Animations { get; } = new List<ChartAnimation>();

        public void SetSequenceMode(ChartAnimationSequenceMode mode) => SequenceMode = mode;
        public void AddAnimation(ChartAnimation animation) => Animations.Add(animation);
    }

    public class ChartAnimationPanel : FrameLayout
    {
        RadChartViewBase _chart;

        public ChartAnimationPanel(Context context) : base(context) { }

        public List<ChartAnimation> Animations { get; } = new List<ChartAnimation>();

        public RadChartViewBase Chart
        {
            get => _chart;
            set
            {
                if (_chart != null) RemoveView(_chart);
                _chart = value;
                if (value != null) AddView(value);
            }
        }

        public void AddAnimation(ChartAnimation animation) => Animations.Add(animation);
    }
}

namespace Com.Telerik.Widget.Primitives.Legend
{
    public interface ILegendInfoProvider
    {
        IList<LegendItem> LegendInfos { get; }
    }

    public class RadLegendView : LinearLayout
    {
        public RadLegendView(Context context) : base(context) { }

        public Orientation LegendOrientation { get; set; }
        public float LegendItemFontSize { get; set; }
        public int LegendItemFontColor { get; set; }
        public ILegendInfoProvider LegendProvider { get; set; }
    }
}
