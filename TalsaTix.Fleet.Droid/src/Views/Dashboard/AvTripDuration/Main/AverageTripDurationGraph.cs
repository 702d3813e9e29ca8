/*
 * Draws each DataList entry's AverageValue as a bar labelled by DateLabelText, and turns a tap on
 * a bar into view-model updates. ProcessData maps the entries into DataEntity items, and
 * UpdateBarChart builds the chart and attaches a single-point selection behavior. That behavior's
 * listener holds the same AverageTripDurationViewModel. ViewModel must be assigned before
 * ProcessData runs with data, because both the axis step and the listener read it. On a tap, the
 * listener copies the item's id, day label and day range into the view model, then sets
 * IsGraphSelected true and straight back to false.
 */
using System.Collections;
using Android.Content;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using Java.Lang;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDuration.Main;
using TalsaTix.Fleet.Droid.Views.Dashboard.CustomRenderers;
using Xamarin.Essentials;
using Double = System.Double;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDuration.Main
{
	public class AverageTripDurationGraph : DashboardGraphBaseView<DashboardAverageTripGraphEntity>
	{
		public AverageTripDurationGraph(Context context) : base(context)
		{
		}

		public AverageTripDurationViewModel ViewModel { get; set; }

		public override void ProcessData()
		{
			if (DataList.Count == 0) return;

			var data = new ArrayList(DataList.Count);

			foreach (var item in DataList)
			{
				// Category is left unset because the series below binds by DateCategory.
				data.Add(new DataEntity(DataEntityType.AvTripDuration)
				{
					Id = item.Id,
					DoubleValue = item.AverageValue,
					DateCategory = item.DateLabelText,
					DayStart = item.DayStart,
					DayEnd = item.DayEnd,
				});
			}

			UpdateBarChart(data);
		}

		private void UpdateBarChart(ArrayList data)
		{
			InitializeChart();

			var barSeries = new BarSeries
			{
				ValueBinding = new DoubleValueBinding(),
				CategoryBinding = new DashboardGraphBaseView<DashboardAverageTripGraphEntity>.DateCategoryBinding(),
				StrokeWidth = 0,
				CanApplyPalette = false,
				ShowLabels = true,
				FillColor = SharedColors.AverageTripDurationBarGraph.ToPlatformColor().ToArgb(),
				StrokeColor = SharedColors.AverageTripDurationBarGraph.ToPlatformColor().ToArgb(),
				SelectedFillColor = SharedColors.AverageTripDurationBarGraph.ToPlatformColor().ToArgb(),
			};

			var verticalAxis = new LinearAxis
			{
				ShowLabels = false,
				ShowLine = false,
				MajorStep = ViewModel.Graph.MajorStep,
			};

			var horizontalAxis = new CategoricalAxis
			{
				ShowLabels = true,
				LabelTextColor = SharedColors.GreyText.ToPlatformColor().ToArgb(),
				LineColor = SharedColors.DarkGrey.ToPlatformColor().ToArgb(),
				LabelMargin = 20,
				LabelSize = 5,
			};

			// Unlike the truncating renderer in the details graph, these axis labels use a
			// wrapping renderer.
			horizontalAxis.LabelRenderer = new TextWrappingCustomRenderer(horizontalAxis);

			ChartView.VerticalAxis = verticalAxis;
			ChartView.HorizontalAxis = horizontalAxis;
			barSeries.Data = new Java.Util.ArrayList(data);

			barSeries.LabelRenderer = new VerticalDashedBoxLabelRenderer(barSeries);

			ChartView.Series.Add(barSeries);

			// At most one data point can be selected and series can't be selected at all, so each
			// selection change gives the listener at most one SelectedDataPoint.
			SelectionBehavior = new ChartSelectionBehavior
			{
				DataPointsSelectionMode = ChartSelectionMode.Single,
				SeriesSelectionMode = ChartSelectionMode.None,
			};

			// The listener keeps the ViewModel reference held at this moment. Assigning a new
			// ViewModel later doesn't reach it until UpdateBarChart runs again.
			SelectionBehavior.SetSelectionChangeListener(new AverageTripDurationSelectionChangedListener(ViewModel));

			ChartView.Behaviors.Add(SelectionBehavior);

			AnimationPanel.Chart = ChartView;

			AddBarGraphAnimation(barSeries, false);

			RemoveAllViews();
			AddView(AnimationPanel);
		}

		/// <summary>
		/// Derives from Java.Lang.Object so it can be handed to the chart as an implementation of
		/// the Java listener interface.
		/// </summary>
		public class AverageTripDurationSelectionChangedListener : Object, IChartSelectionChangeListener
		{
			private readonly AverageTripDurationViewModel viewModel;

			public AverageTripDurationSelectionChangedListener(AverageTripDurationViewModel viewModel)
			{
				this.viewModel = viewModel;
			}

			public void OnSelectionChanged(ChartSelectionContext p0)
			{
				var dataPoint = p0.SelectedDataPoint();

				// A change that leaves no point selected is ignored, and IsGraphSelected is not
				// touched.
				if (dataPoint == null) return;

				// The bar is deselected at once, so no bar stays highlighted after a tap.
				dataPoint.IsSelected = false;

				// If the item isn't a DataEntity, the field copies are skipped but IsGraphSelected
				// is still set below.
				var info = dataPoint.DataItem as DataEntity;

				if (info != null)
				{
					viewModel.EventId = info.Id;
					// This graph fills DateCategory, the bar's day label.
					viewModel.EventName = info.DateCategory;
					viewModel.DayStart = info.DayStart;
					viewModel.DayEnd = info.DayEnd;
				}

				// Setting the flag true and then straight back to false makes each tap a change to
				// true, and leaves it false ready for the next tap.
				viewModel.IsGraphSelected = true;
				viewModel.IsGraphSelected = false;
			}
		}
	}
}
