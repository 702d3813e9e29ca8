/*
 * Turns the trip-distance entries in DataList into chart points and draws them as one animated
 * Telerik bar chart. ProcessData maps each DashboardAverageTripGraphEntity to a DataEntity and
 * passes the list to UpdateBarChart. UpdateBarChart builds the series and both axes, attaches them
 * to the base class's ChartView, hands the chart to AnimationPanel and makes that panel the view's
 * only child. ViewModel must be assigned before ProcessData is called with data.
 */
using System;
using System.Collections;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Engine.Scales;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using Com.Telerik.Widget.Chart.Visualization.Common;
using Com.Telerik.Widget.Chart.Visualization.Common.DataPointComponents;
using Com.Telerik.Widget.Chart.Visualization.Common.DataPointComponents.PointVisualizationComponents;
using Com.Telerik.Widget.Chart.Visualization.Common.Renderers;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Extensions;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDistance.Details;
using TalsaTix.Fleet.Droid.Views.Dashboard.CustomRenderers;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Xamarin.Essentials;
using Java.Util;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using Fragment = AndroidX.Fragment.App.Fragment;
using Object = Java.Lang.Object;
using Color = Android.Graphics.Color;
using Com.Telerik.Widget.Chart.Visualization.Common.Legends;
using View = Android.Views.View;
using ArrayList = System.Collections.ArrayList;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDistance.Details
{
    public class AverageTripDistanceDetailsGraph : DashboardGraphBaseView<DashboardAverageTripGraphEntity>
    {
        /// <summary>
        /// Read in UpdateBarChart for the vertical axis MajorStep, so a null ViewModel or Graph
        /// throws once DataList has entries.
        /// </summary>
        public AverageTripDistanceDetailsViewModel ViewModel { get; set; }

        public AverageTripDistanceDetailsGraph(Context context) : base(context)
        {

        }

        public override void ProcessData()
        {
            // With no entries nothing is rebuilt, so the view keeps whatever child it already
            // shows.
            if (DataList.Count == 0)
            {
                return;
            }
            // The capacity matches DataList because each entry yields exactly one point.
            ArrayList dataPointList = new ArrayList(DataList.Count);
            foreach (DashboardAverageTripGraphEntity data in DataList)
            {
                // TotalValue becomes the bar height, and Description fills both Category and
                // DateCategory, so two entries with the same Description share one category label.
                dataPointList.Add(new DataEntity(DataEntityType.AvTripDistance)
                {
                    Id = data.Id,
                    DoubleValue = data.TotalValue,
                    Category = data.Description,
                    DateCategory = data.Description,
                    DayStart = data.DayStart,
                    DayEnd = data.DayEnd
                });
            }

            UpdateBarChart(dataPointList);
        }

        void UpdateBarChart(ArrayList data)
        {
            InitializeChart();

            // Fill, stroke and selected fill all use the same shared color, and CanApplyPalette is
            // off so the chart palette does not replace it.
            var barSeries = new BarSeries
            {
                ValueBinding = new DoubleValueBinding(),
                CategoryBinding = new CategoryBinding(),
                StrokeWidth = 0.0F,
                CanApplyPalette = false,
                ShowLabels = true,
                FillColor = SharedColors.AverageTripDistanceBarGraph.ToPlatformColor().ToArgb(),
                StrokeColor = SharedColors.AverageTripDistanceBarGraph.ToPlatformColor().ToArgb(),
                SelectedFillColor = SharedColors.AverageTripDistanceBarGraph.ToPlatformColor().ToArgb()
            };

            // The value axis hides its labels and line, so the numbers appear only through the bar
            // labels set further down.
            var verticalAxis = new LinearAxis()
            {
                ShowLabels = false,
                ShowLine = false,
                MajorStep = ViewModel.Graph.MajorStep,
            };

            var horizontalAxis = new CategoricalAxis()
            {
                ShowLabels = true,
                LabelTextColor = SharedColors.PrimaryText.ToPlatformColor().ToArgb(),
                LineColor = SharedColors.LighterGrey.ToPlatformColor().ToArgb(),
                LabelMargin = 20
            };
            horizontalAxis.LabelRenderer = new TextTruncatingCustomRenderer(horizontalAxis, 6);

            ChartView.VerticalAxis = verticalAxis;
            ChartView.HorizontalAxis = horizontalAxis;

            // The series Data property takes a Java collection, so the .NET ArrayList is passed
            // into a new Java.Util.ArrayList.
            barSeries.Data = new Java.Util.ArrayList(data);

            // Labels
            barSeries.LabelRenderer = new VerticalDashedBoxLabelRenderer(barSeries);

            ChartView.Series.Add(barSeries);
            // The chart is shown through AnimationPanel, which is why the panel, not ChartView
            // itself, is added as the child below.
            AnimationPanel.Chart = ChartView;

            AddBarGraphAnimation(barSeries, false);

            // Clearing first keeps a repeated ProcessData call from stacking a second panel beside
            // the old one.
            RemoveAllViews();
            AddView(AnimationPanel);
        }
    }
}
