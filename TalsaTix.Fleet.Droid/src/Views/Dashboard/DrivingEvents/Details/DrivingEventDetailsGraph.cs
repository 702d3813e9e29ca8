/*
 * Builds a stacked bar chart for a driving event's details from the base view's DataList of
 * DashboardGraphEntity items. ProcessData turns each item into three parallel lists, and
 * UpdateBarChart builds three series, axes, legend and animations from them, then replaces this
 * view's children with AnimationPanel. ViewModel must be assigned before ProcessData runs with
 * data, because chart setup reads its event name, legend title and Graph step and maximum.
 */
using System.Collections;
using Android.Content;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Engine.Series.Combination;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using Com.Telerik.Widget.Chart.Visualization.Common;
using Java.Lang;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Base;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.DrivingEvents.Details;
using TalsaTix.Fleet.Droid.Views.Dashboard.CustomRenderers;
using Xamarin.Essentials;
using Color = Android.Graphics.Color;
using Orientation = Android.Widget.Orientation;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.DrivingEvents.Details
{
    public class DrivingEventDetailsGraph : DashboardGraphBaseView<DashboardGraphEntity>
    {
        /// <summary>
        /// Needs to be set before ProcessData is called with a non-empty DataList; UpdateBarChart
        /// dereferences it without a null check.
        /// </summary>
        public DrivingEventDetailsViewModel ViewModel { get; set; }

        public DrivingEventDetailsGraph(Context context) : base(context)
        {
        }

        public override void ProcessData()
        {
            // With no data the method returns without touching the views, so any chart built
            // earlier stays on screen.
            if (DataList.Count == 0)
                return;

            // The three lists are filled in the same loop, so each holds one entry per DataList
            // item in the same category order.
            ArrayList dataSelectedEvent = new ArrayList(DataList.Count);
            ArrayList dataOtherEvent = new ArrayList(DataList.Count);
            ArrayList totalEvents = new ArrayList(DataList.Count);

            foreach (var itemEvent in DataList)
            {
                // Example: an item with Category "Mon", Value1 3 and Value2 5 gives a 3 here, a 5
                // in dataOtherEvent and a 0 in totalEvents, all under "Mon", so the stack reaches
                // 8.
                dataSelectedEvent.Add(new DataEntity(DataEntityType.DrivingEvents)
                    { IntValue = itemEvent.Value1, Category = itemEvent.Category });

                dataOtherEvent.Add(new DataEntity(DataEntityType.DrivingEvents)
                    { IntValue = itemEvent.Value2, Category = itemEvent.Category });

                // A zero value adds no height to the stack; this series is given a
                // VerticalDashedBoxLabelRenderer in UpdateBarChart.
                totalEvents.Add(new DataEntity(DataEntityType.DrivingEvents)
                    { IntValue = 0, Category = itemEvent.Category });
            }

            UpdateBarChart(dataSelectedEvent, dataOtherEvent, totalEvents);
        }

        void UpdateBarChart(ArrayList dataSelectedEvent, ArrayList dataOtherEvent, ArrayList totalEvents)
        {
            InitializeChart();

            // All three series use Stack combine mode, so their values for the same category sit
            // in one bar instead of side by side.
            var barSeries = new BarSeries
            {
                ValueBinding = new IntValueBinding(),
                CategoryBinding = new CategoryBinding(),
                StrokeWidth = 0,
                CanApplyPalette = false,
                ShowLabels = true,
                FillColor = SharedColors.DrivingEventsBarGraph.ToPlatformColor().ToArgb(),
                StrokeColor = SharedColors.DrivingEventsBarGraph.ToPlatformColor().ToArgb(),
                CombineMode = ChartSeriesCombineMode.Stack,
                LegendTitle = ViewModel.EventName
            };

            var barSeriesSecond = new BarSeries
            {
                ValueBinding = new IntValueBinding(),
                CategoryBinding = new CategoryBinding(),
                StrokeWidth = 0,
                CanApplyPalette = false,
                ShowLabels = true,
                LabelTextColor = (int)Android.Graphics.Color.White,
                FillColor = SharedColors.DrivingOtherEventsBarGraph.ToPlatformColor().ToArgb(),
                StrokeColor = SharedColors.DrivingOtherEventsBarGraph.ToPlatformColor().ToArgb(),
                CombineMode = ChartSeriesCombineMode.Stack,
                LegendTitle = ViewModel.OtherEventsLegendTitle
            };

            // Has no fill or stroke color of its own and is left out of the legend.
            var barSeriesThird = new BarSeries
            {
                ValueBinding = new IntValueBinding(),
                CategoryBinding = new CategoryBinding(),
                StrokeWidth = 0,
                CanApplyPalette = false,
                ShowLabels = true,
                CombineMode = ChartSeriesCombineMode.Stack,
                IsVisibleInLegend = false
            };

            // The value axis draws no labels or line; only its MajorStep from ViewModel.Graph
            // shapes the chart.
            var linearAxis = new LinearAxis
            {
                ShowLabels = false,
                ShowLine = false,
                MajorStep = ViewModel.Graph.MajorStep
            };

            var categoricalAxis = new CategoricalAxis
            {
                ShowLabels = true,
                LabelTextColor = SharedColors.PrimaryText.ToPlatformColor().ToArgb(),
                LineColor = SharedColors.LighterGrey.ToPlatformColor().ToArgb(),
                LabelMargin = 20
            };
            categoricalAxis.LabelRenderer = new TextTruncatingCustomRenderer(categoricalAxis, 5);

            ChartView.VerticalAxis = linearAxis;
            ChartView.HorizontalAxis = categoricalAxis;

            // Data takes a Java list, so each .NET ArrayList is passed to a Java.Util.ArrayList.
            barSeries.Data = new Java.Util.ArrayList(dataSelectedEvent);
            // Both visible series get the same ViewModel.Graph.MaxValue for their label renderers.
            barSeries.LabelRenderer = new BarLabelRenderer(barSeries, ViewModel.Graph.MaxValue);

            barSeriesSecond.Data = new Java.Util.ArrayList(dataOtherEvent);
            barSeriesSecond.LabelRenderer = new BarLabelRenderer(barSeriesSecond, ViewModel.Graph.MaxValue);

            barSeriesThird.Data = new Java.Util.ArrayList(totalEvents);
            barSeriesThird.LabelRenderer = new VerticalDashedBoxLabelRenderer(barSeriesThird);

            ChartView.Series.Add(barSeries);
            ChartView.Series.Add(barSeriesSecond);
            ChartView.Series.Add(barSeriesThird);

            LegendView.LegendOrientation = Orientation.Horizontal;
            // The legend builds its entries from ChartView, which lists only the first two series
            // because the third has IsVisibleInLegend set to false.
            LegendView.LegendProvider = ChartView;
            AnimationPanel.Chart = ChartView;

            // Every series gets the same animation call, so all three animate together.
            AddBarGraphAnimation(barSeries, true);
            AddBarGraphAnimation(barSeriesSecond, true);
            AddBarGraphAnimation(barSeriesThird, true);

            // Clearing the children first keeps a repeated ProcessData call from adding a second
            // AnimationPanel.
            RemoveAllViews();
            AddView(AnimationPanel);
        }
    }
}
