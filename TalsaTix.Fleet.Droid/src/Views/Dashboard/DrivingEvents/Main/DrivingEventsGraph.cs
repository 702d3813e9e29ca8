/*
 * Turns the entries in DataList into a Telerik bar chart of driving events and passes a tapped bar
 * back to the view model. ProcessData filters the entries and wraps each one in a DataEntity. It
 * then hands the list to UpdateBarChart, which builds the series, axes and a single-point
 * selection behaviour on ChartView, and then replaces this view's children with AnimationPanel.
 * The nested listener copies the tapped bar's Id and Category into the view model. ViewModel must
 * be set before data arrives, because UpdateBarChart reads ViewModel.Graph.MajorStep and gives
 * ViewModel to the listener.
 */
using System.Collections;
using System.Linq;
using Android.Content;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using Java.Util;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.DrivingEvents.Main;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Droid.Views.Dashboard.CustomRenderers;
using Xamarin.Essentials;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.DrivingEvents.Main
{
    public class DrivingEventsGraph : DashboardGraphBaseView<DashboardGraphEntity>
    {
        ChartSelectionBehavior _selectionBehavior;

        public DrivingEventsGraph(Context context) : base(context)
        {
        }

        public DrivingEventsViewModel ViewModel { get; set; }

        public override void ProcessData()
        {
            // With an empty DataList the method returns before touching the chart, so whatever the
            // view already shows stays in place.
            if (DataList.Count == 0)
            {
                return;
            }

            System.Collections.ArrayList graphData = new System.Collections.ArrayList(DataList.Count);

            foreach (DashboardGraphEntity item in DataList)
            {
                // Null entries and entries with Id 0 are dropped, so entries with Ids 0, 4 and 7
                // give two bars; if every entry is dropped, UpdateBarChart still runs with an
                // empty list.
                if (item == null || item.Id == 0)
                {
                    continue;
                }

                // Value1 becomes the bar height through IntValueBinding, and Category becomes the
                // horizontal axis label through CategoryBinding.
                graphData.Add(new DataEntity(DataEntityType.DrivingEvents)
                {
                    Id = item.Id,
                    IntValue = item.Value1,
                    Category = item.Category
                });
            }

            UpdateBarChart(graphData);
        }

        void UpdateBarChart(System.Collections.ArrayList data)
        {
            InitializeChart();

            // Fill, stroke and selected fill share one color and CanApplyPalette is off, so a
            // selected bar looks the same as the others.
            var barSeries = new BarSeries
            {
                ValueBinding = new IntValueBinding(),
                CategoryBinding = new CategoryBinding(),
                StrokeWidth = 0,
                CanApplyPalette = false,
                ShowLabels = true,
                FillColor = SharedColors.DrivingEventsBarGraph.ToPlatformColor().ToArgb(),
                StrokeColor = SharedColors.DrivingEventsBarGraph.ToPlatformColor().ToArgb(),
                SelectedFillColor = SharedColors.DrivingEventsBarGraph.ToPlatformColor().ToArgb(),
                MaxBarWidth = 220
            };

            // The vertical axis is hidden, but its step still comes from the view model's graph
            // settings.
            LinearAxis verticalAxis = new LinearAxis
            {
                ShowLabels = false,
                ShowLine = false,
                MajorStep = ViewModel.Graph.MajorStep
            };

            CategoricalAxis xAxis = new CategoricalAxis
            {
                ShowLabels = true,
                LabelTextColor = SharedColors.GreyText.ToPlatformColor().ToArgb(),
                LineColor = SharedColors.DarkGrey.ToPlatformColor().ToArgb(),
                LabelMargin = 20f
            };

            xAxis.LabelRenderer = new TextTruncatingCustomRenderer(xAxis, 50);

            ChartView.VerticalAxis = verticalAxis;
            ChartView.HorizontalAxis = xAxis;
            ChartView.HorizontalAxis.LabelSize = 25;

            // The series takes a Java collection, so the managed ArrayList is wrapped in a
            // Java.Util.ArrayList.
            barSeries.Data = new Java.Util.ArrayList(data);

            barSeries.LabelRenderer = new VerticalDashedBoxLabelRenderer(barSeries);

            ChartView.Series.Add(barSeries);

            // Selection is limited to a single data point, with series selection off, so a
            // selection change carries at most one bar.
            _selectionBehavior = new ChartSelectionBehavior
            {
                DataPointsSelectionMode = ChartSelectionMode.Single,
                SeriesSelectionMode = ChartSelectionMode.None
            };

            _selectionBehavior.SetSelectionChangeListener(new DrivingEventsSelectionChangedListener(ViewModel));

            ChartView.Behaviors.Add(_selectionBehavior);

            AnimationPanel.Chart = ChartView;

            AddBarGraphAnimation(barSeries, true);

            // Existing children are removed before AnimationPanel is added, so repeated updates do
            // not stack panels.
            RemoveAllViews();
            AddView(AnimationPanel);
        }

        public class DrivingEventsSelectionChangedListener : Java.Lang.Object, IChartSelectionChangeListener
        {
            readonly DrivingEventsViewModel viewModel;

            public DrivingEventsSelectionChangedListener(DrivingEventsViewModel viewModel)
            {
                this.viewModel = viewModel;
            }

            public void OnSelectionChanged(ChartSelectionContext p0)
            {
                var dataPoint = p0.SelectedDataPoint();

                if (dataPoint == null)
                {
                    return;
                }

                // The point is deselected at once, so the bar does not stay in a selected state
                // after the tap has been handled.
                dataPoint.IsSelected = false;

                // EventId and EventName change only when the data item is a DataEntity; otherwise
                // they keep their earlier values, and IsGraphSelected is still toggled.
                if (dataPoint.DataItem is DataEntity dataEntity)
                {
                    viewModel.EventId = dataEntity.Id;
                    viewModel.EventName = dataEntity.Category;
                }

                // Setting true and then false lets observers of IsGraphSelected see one true value
                // per tap, while the property always ends up false for the next tap.
                viewModel.IsGraphSelected = true;

                // deselect graph button
                viewModel.IsGraphSelected = false;
            }
        }
    }
}
