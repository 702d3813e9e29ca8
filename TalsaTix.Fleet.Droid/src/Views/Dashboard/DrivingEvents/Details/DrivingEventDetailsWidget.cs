/*
 * Builds a dashboard widget that shows a driving-event graph next to a vertical y-axis label and
 * binds both to a DrivingEventDetailsViewModel. CreateGraphWidget creates the graph and the label
 * and adds them as children. LayoutViewElements stacks the legend under the toggle labels, then
 * puts the graph and the label under the legend. BindViewElements connects header, graph, loading,
 * empty-state and toggle views to the view model. CreateGraphWidget has to run before the other
 * two overrides, because both read Graph and yAxisGraphLabel.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.DrivingEvents.Details;
using TalsaTix.Fleet.Common.Models;
using MvvmCross.Platforms.Android.Binding;
using TalsaTix.Fleet.Droid.Controls;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using Xamarin.Essentials;
using TalsaTix.Fleet.Droid.Extensions;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Core.Converters;
using MvvmCross.Binding.BindingContext;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.DrivingEvents.Details
{
    public class DrivingEventDetailsWidget : DashboardWidgetBase<DrivingEventDetailsViewModel, DashboardGraphEntity>
    {
        private VerticalTextView yAxisGraphLabel;

        public DrivingEventDetailsWidget(Context context) : base(context, true, true)
        {

        }

        protected override void CreateGraphWidget()
        {

            Graph = new DrivingEventDetailsGraph(WidgetContext);
            
            Graph.HorizontalScrollBarEnabled = false;
            Graph.VerticalScrollBarEnabled = false;
            ((DrivingEventDetailsGraph)Graph).ViewModel = ViewModel;
            // The generated id lets RelativeLayout rules elsewhere refer to the graph.
            Graph.Id = View.GenerateViewId();

            yAxisGraphLabel = new VerticalTextView(WidgetContext);
            yAxisGraphLabel.Gravity = GravityFlags.Center;
            yAxisGraphLabel.TextAlignment = TextAlignment.Center;
            yAxisGraphLabel.SetPadding(0, 0, 0, 0);
            yAxisGraphLabel.SetTextColor(SharedColors.DarkGrey.ToPlatformColor());
            // The graph's RightOf rule refers to this id, so it must be set before layout.
            yAxisGraphLabel.Id = View.GenerateViewId();

            AddView(Graph);
            AddView(yAxisGraphLabel);
        }

        protected override void LayoutViewElements()
        {
            base.LayoutViewElements();

            // The toggle layout is placed first because the legend's Below rule refers to
            // ToggleLabelLayout.
            LayoutToggleLabelLayout();

            var legendLayoutParams = (RelativeLayout.LayoutParams)LegendView.LayoutParameters;
            legendLayoutParams.AddRule(LayoutRules.Below, ToggleLabelLayout.Id);
            legendLayoutParams.AddRule(LayoutRules.CenterHorizontal);
            // Layout-param margins are raw pixels, so this 40 px gap looks smaller on denser
            // screens.
            legendLayoutParams.SetMargins(0, 40, 0, 0);
            legendLayoutParams.Width = ViewGroup.LayoutParams.WrapContent;
            legendLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
            LegendView.LayoutParameters = legendLayoutParams;

            var graphLayoutParams = (RelativeLayout.LayoutParams)Graph.LayoutParameters;
            graphLayoutParams.AddRule(LayoutRules.Below, LegendView.Id);
            // The graph fills the space between the label and the right edge: in a 1080 px wide
            // parent without padding, the 10 px margin and 80 px label leave 990 px.
            graphLayoutParams.AddRule(LayoutRules.RightOf, yAxisGraphLabel.Id);
            graphLayoutParams.AddRule(LayoutRules.AlignParentRight);
            graphLayoutParams.AddRule(LayoutRules.CenterVertical);

            var yAxisGraphLabelLayoutParams = (RelativeLayout.LayoutParams)yAxisGraphLabel.LayoutParameters;
            yAxisGraphLabelLayoutParams.AddRule(LayoutRules.AlignParentLeft);
            yAxisGraphLabelLayoutParams.AddRule(LayoutRules.Below, LegendView.Id);
            yAxisGraphLabelLayoutParams.AddRule(LayoutRules.CenterVertical);
            // If LegendView is gone, AlignWithParent makes the Below rule align to the parent
            // instead.
            yAxisGraphLabelLayoutParams.AlignWithParent = true;
            yAxisGraphLabelLayoutParams.LeftMargin = 10;
            yAxisGraphLabelLayoutParams.Width = 80;
            yAxisGraphLabelLayoutParams.AddRule(LayoutRules.AlignParentBottom);
            yAxisGraphLabelLayoutParams.AddRule(LayoutRules.AlignParentTop);

            // Parameters are written back only after both sets of rules are built, so each view is
            // updated once.
            Graph.LayoutParameters = graphLayoutParams;
            yAxisGraphLabel.LayoutParameters = yAxisGraphLabelLayoutParams;
        }

        protected override void BindViewElements()
        {
            var set = this.CreateBindingSet<DrivingEventDetailsWidget, DrivingEventDetailsViewModel>();
            set.Bind(Header.WidgetTitle).For(c => c.Text).To(vm => vm.WidgetTitle).OneWay();
            set.Bind(Header.Toolbar).For(v => v.BindWidgetHeaderButtons()).To(vm => vm.WidgetHeaderButtons).OneWay();
            set.Bind(Graph).For(c => c.DataList).To(vm => vm.DataList).OneWay();
            // ShowGraph also drives the empty message, through an inverted converter, so only one
            // of the two is visible at a time.
            set.Bind(Graph).For(c => c.BindVisible()).To(vm => vm.ShowGraph);
            set.Bind(yAxisGraphLabel).To(vm => vm.GraphLabelY);
            set.Bind(ProgressModal).For(c => c.IsLoading).To(vm => vm.IsLoadingGraph);
            set.Bind(EmptyMessageLabel).To(vm => vm.EmptyMessage);
            set.Bind(EmptyMessageLayout).For(c => c.BindVisible()).To(vm => vm.ShowGraph).WithConversion<InvertedBooleanValueConverter>();
            set.Bind(ToggleLabel).To(vm => vm.ToggleLabel);
            set.Bind(ToggleHighlightedLabel).To(vm => vm.ToggleLabelHighlighted);
            // The highlighted toggle text is the accent colour while IsViewingLeast is true and
            // fire-brick red while it is false.
            set.Bind(ToggleHighlightedLabel).For(c => c.BindTextColor()).To(vm => vm.IsViewingLeast).WithDictionaryConversion<bool, Android.Graphics.Color>(new System.Collections.Generic.Dictionary<bool, Android.Graphics.Color>() { { true, SharedColors.AccentColor.ToPlatformColor() }, { false, SharedColors.FireBrickRed.ToPlatformColor() } });
            // Both toggle labels run the same ToggleCommand, so tapping either one switches the
            // view.
            set.Bind(ToggleLabel).For(c => c.BindClick()).To(vm => vm.ToggleCommand);
            set.Bind(ToggleHighlightedLabel).For(c => c.BindClick()).To(vm => vm.ToggleCommand);
            // None of the bindings above take effect until Apply is called.
            set.Apply();
        }
    }
}
