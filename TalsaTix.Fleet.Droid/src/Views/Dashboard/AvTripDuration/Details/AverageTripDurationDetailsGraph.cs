/*
 * Turns the base view's DataList of average-trip entries into DataEntity items and draws them as a
 * single-colour bar chart. Each bar shows an entry's TotalValue and is labelled by its
 * Description. ProcessData builds the item list and passes it to UpdateBarChart, which sets up the
 * series and both axes, then replaces the view's children with the animation panel. ViewModel must
 * be set before ProcessData runs with data, because the vertical axis step is read from it.
 */
using System.Collections;
using Android.Content;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDuration.Details;
using TalsaTix.Fleet.Droid.Views.Dashboard.CustomRenderers;
using Xamarin.Essentials;
using Double = System.Double;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDuration.Details
{
	public class AverageTripDurationDetailsGraph : DashboardGraphBaseView<DashboardAverageTripGraphEntity>
	{
		public AverageTripDurationDetailsViewModel ViewModel { get; set; }

		public AverageTripDurationDetailsGraph(Context context) : base(context)
		{
		}

		public override void ProcessData()
		{
			// With no entries nothing is rebuilt, and the view's current children are left as they
			// are.
			if (DataList.Count == 0) return;

			var data = new ArrayList(DataList.Count);

			foreach (var item in DataList)
			{
				// Category and DateCategory both receive Description, so the CategoryBinding used
				// below labels bars by it either way.
				data.Add(new DataEntity(DataEntityType.AvTripDuration)
				{
					Id = item.Id,
					DoubleValue = item.TotalValue,
					Category = item.Description,
					DateCategory = item.Description,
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
				CategoryBinding = new DashboardGraphBaseView<DashboardAverageTripGraphEntity>.CategoryBinding(),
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
				LabelTextColor = SharedColors.PrimaryText.ToPlatformColor().ToArgb(),
				LineColor = SharedColors.LighterGrey.ToPlatformColor().ToArgb(),
				LabelMargin = 20,
			};

			// Horizontal labels go through a truncating renderer, built from this axis and the
			// value 6.
			horizontalAxis.LabelRenderer = new TextTruncatingCustomRenderer(horizontalAxis, 6);

			ChartView.VerticalAxis = verticalAxis;
			ChartView.HorizontalAxis = horizontalAxis;
			barSeries.Data = new Java.Util.ArrayList(data);

			barSeries.LabelRenderer = new VerticalDashedBoxLabelRenderer(barSeries);

			ChartView.Series.Add(barSeries);

			AnimationPanel.Chart = ChartView;

			AddBarGraphAnimation(barSeries, false);

			// The chart is shown only through AnimationPanel. Clearing the old views first keeps a
			// single panel when ProcessData runs again.
			RemoveAllViews();
			AddView(AnimationPanel);
		}
	}
}
