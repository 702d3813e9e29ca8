/*
 * Draws the average trip distance entries in DataList as one bar series on a Telerik chart and
 * turns a bar tap into a view model update. ProcessData maps each entry to a DataEntity, and
 * UpdateBarChart rebuilds the axes, series, selection behavior and animation panel from it. When a
 * bar is selected, the listener copies that bar's id, label and day range into the view model. It
 * then sets IsGraphSelected true and back to false, which the fragment observes to open the
 * details view.
 */
using System.Collections;
using Android.Content;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDistance.Main;
using TalsaTix.Fleet.Droid.Views.Dashboard.CustomRenderers;
using Com.Telerik.Widget.Chart.Visualization.Common;
using Xamarin.Essentials;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDistance.Main
{
    public class AverageTripDistanceGraph : DashboardGraphBaseView<DashboardAverageTripGraphEntity>
    {
        public AverageTripDistanceGraph(Context context) : base(context)
        {
        }

        public AverageTripDistanceViewModel ViewModel { get; set; }

        public override void ProcessData()
        {
            // An empty list returns early and leaves whatever chart is already shown.
            if(DataList.Count == 0){
                return;
            }

            var dataList = new ArrayList(DataList.Count);
            foreach (var dataSource in DataList)
            {
                // AverageValue becomes the bar height and DateLabelText becomes the category,
                // which the bindings set up in UpdateBarChart read back.
                dataList.Add(new DataEntity(DataEntityType.AvTripDistance)
                {
                    Id = dataSource.Id,
                    DoubleValue = dataSource.AverageValue,
                    DateCategory = dataSource.DateLabelText,
                    DayStart = dataSource.DayStart,
                    DayEnd = dataSource.DayEnd
                });
            }
            UpdateBarChart(dataList);
        }

        void UpdateBarChart(ArrayList data)
        {
            InitializeChart();
            var series = new BarSeries();
            // These bindings read DoubleValue and DateCategory from each DataEntity built in
            // ProcessData.
            series.ValueBinding = new DoubleValueBinding();
            series.CategoryBinding = new DateCategoryBinding();
            series.StrokeWidth = 0;
            // With the palette off, the series uses the single bar color set on the next lines.
            series.CanApplyPalette = false;
            series.ShowLabels = true;
            series.FillColor = SharedColors.AverageTripDistanceBarGraph.ToPlatformColor().ToArgb();
            series.StrokeColor = SharedColors.AverageTripDistanceBarGraph.ToPlatformColor().ToArgb();
            series.SelectedFillColor = SharedColors.AverageTripDistanceBarGraph.ToPlatformColor().ToArgb();
            
            // The value axis is hidden; ShowLabels on the series puts the numbers on the bars
            // instead.
            var vertical = new LinearAxis
            {
                ShowLabels = false,
                ShowLine = false,
                MajorStep = ViewModel.Graph.MajorStep
            };
            var horizontal = new CategoricalAxis
            {
                ShowLabels = true,
                LabelTextColor = SharedColors.PrimaryText.ToPlatformColor().ToArgb(),
                LineColor = SharedColors.LighterGrey.ToPlatformColor().ToArgb(),
                LabelMargin = 20,
                LabelSize = 8
            };
            horizontal.LabelRenderer = new TextWrappingCustomRenderer(horizontal);

            ChartView.VerticalAxis = vertical;
            ChartView.HorizontalAxis = horizontal;
            // The chart is a Java control, so the managed list is copied into a Java list before
            // it is assigned.
            series.Data = new Java.Util.ArrayList(data);
            series.LabelRenderer = new VerticalDashedBoxLabelRenderer(series);
            ChartView.Series.Add(series);

            // Only one bar can be selected at a time, and tapping a series as a whole selects
            // nothing.
            SelectionBehavior = new ChartSelectionBehavior
            {
                DataPointsSelectionMode = ChartSelectionMode.Single,
                SeriesSelectionMode = ChartSelectionMode.None
            };
            SelectionBehavior.SetSelectionChangeListener(new AverageTripDistanceSelectionChangedListener(ViewModel));
            ChartView.Behaviors.Add(SelectionBehavior);

            AnimationPanel.Chart = ChartView;
            AddBarGraphAnimation(series, false);
            // Clearing the child views first means repeated calls leave only the newest animation
            // panel in the view.
            RemoveAllViews();
            AddView(AnimationPanel);
        }
        
        public class AverageTripDistanceSelectionChangedListener
            : Java.Lang.Object, IChartSelectionChangeListener
        {
            private readonly AverageTripDistanceViewModel viewModel;

            public AverageTripDistanceSelectionChangedListener(AverageTripDistanceViewModel viewModel)
            {
                this.viewModel = viewModel;
            }

            public void OnSelectionChanged(ChartSelectionContext p0)
            {
                DataPoint dataPoint = p0.SelectedDataPoint();
                if (dataPoint == null)
                {
                    return;
                }

                // The bar is deselected right away, so it does not stay highlighted and a second
                // tap on the same bar selects it again.
                dataPoint.IsSelected = false;
                // If the item is not a DataEntity, the view model keeps its earlier event values,
                // but the flag below is still pulsed.
                if (dataPoint.DataItem is DataEntity item)
                {
                    viewModel.EventId = item.Id;
                    // EventName takes the DateCategory label set in ProcessData.
                    viewModel.EventName = item.DateCategory;
                    viewModel.DayStart = item.DayStart;
                    viewModel.DayEnd = item.DayEnd;
                }
                // Setting true makes the fragment open the details view. Setting false straight
                // after means the next tap changes the value again, so the binding fires once for
                // each selection.
                viewModel.IsGraphSelected = true;
                viewModel.IsGraphSelected = false;
            }
        }
    }
}
