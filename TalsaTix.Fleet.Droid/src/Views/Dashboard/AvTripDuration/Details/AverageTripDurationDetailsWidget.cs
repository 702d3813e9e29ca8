/*
 * Builds the Android dashboard widget for the average trip duration details graph. It adds a
 * heading label, a vertical y-axis label and the graph to this widget. It then positions them with
 * relative layout rules and binds them, along with the base class's header, toggle, progress and
 * empty-message views, to the view model. The layout and binding steps use the views created in
 * CreateGraphWidget, so that method must run before either of them.
 */
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDuration.Details;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Droid.Extensions;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using Xamarin.Essentials;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDuration.Details
{
    using Common = TalsaTix.Fleet.Common;
    public class AverageTripDurationDetailsWidget : DashboardWidgetBase<AverageTripDurationDetailsViewModel, Common.Models.DashboardAverageTripGraphEntity>
    {
        /// <summary>
        /// Vertical caption on the left side of the graph; its text comes from GraphLabelY.
        /// </summary>
        private VerticalTextView yAxisGraphLabel;
        private TextView headingGraphLabel;

        public AverageTripDurationDetailsWidget(Context context)
            : base(context, false, true)
        {
        }

        protected override void CreateGraphWidget()
        {
            // A generated Id is needed because LayoutViewElements anchors the graph and the y-axis
            // label below this view by Id.
            this.headingGraphLabel = new TextView(this.WidgetContext)
            {
                Id = View.GenerateViewId()
            };
            // Heading text colour is fixed to black rather than bound.
            this.headingGraphLabel.SetTextColor(ContextCompat.GetColorStateList(this.Context, Resource.Color.black));

            this.yAxisGraphLabel = new VerticalTextView(this.WidgetContext)
            {
                Gravity = Android.Views.GravityFlags.Center,
                TextAlignment = Android.Views.TextAlignment.Gravity,
                Id = View.GenerateViewId(),
            };
            // Padding is cleared so the 80 px width set in LayoutViewElements goes to the rotated
            // text.
            this.yAxisGraphLabel.SetPadding(0, 0, 0, 0);

            // The graph receives the same ViewModel instance as the widget. Its data arrives later
            // through the DataList binding.
            this.Graph = new AverageTripDurationDetailsGraph(this.WidgetContext)
            {
                HorizontalScrollBarEnabled = false,
                VerticalScrollBarEnabled = false,
                ViewModel = this.ViewModel,
                Id = View.GenerateViewId(),
            };

            // Adding the views here is what gives them the LayoutParameters that
            // LayoutViewElements casts to RelativeLayout.LayoutParams.
            this.AddView(this.headingGraphLabel);
            this.AddView(this.yAxisGraphLabel);
            this.AddView(this.Graph);
        }

        protected override void LayoutViewElements()
        {
            // The base layout runs first, then the toggle row, because the heading is placed below
            // ToggleLabelLayout.Id.
            base.LayoutViewElements();
            this.LayoutToggleLabelLayout();

            // Heading Label Graph
            var headingGraphLabelLp = (RelativeLayout.LayoutParams)this.headingGraphLabel.LayoutParameters;

            headingGraphLabelLp.AddRule(LayoutRules.Below, this.ToggleLabelLayout.Id);
            headingGraphLabelLp.AddRule(LayoutRules.CenterHorizontal);
            headingGraphLabelLp.Height = ViewGroup.LayoutParams.WrapContent;
            // Values assigned to layout params are raw pixels, not density-independent units.
            headingGraphLabelLp.TopMargin = 50;

            // Graph
            var graphLp = (RelativeLayout.LayoutParams)this.Graph.LayoutParameters;
            // The graph fills the space below the heading, from the right of the y-axis label to
            // the parent's right edge.
            graphLp.AddRule(LayoutRules.Below, this.headingGraphLabel.Id);
            graphLp.AddRule(LayoutRules.RightOf, this.yAxisGraphLabel.Id);
            graphLp.AddRule(LayoutRules.AlignParentRight);
            graphLp.AddRule(LayoutRules.CenterVertical);

            // Y Axis Graph Label
            var yAxisGraphLabelLp = (RelativeLayout.LayoutParams)this.yAxisGraphLabel.LayoutParameters;
            yAxisGraphLabelLp.AddRule(LayoutRules.AlignParentLeft);
            yAxisGraphLabelLp.AddRule(LayoutRules.Below, this.headingGraphLabel.Id);
            yAxisGraphLabelLp.AddRule(LayoutRules.CenterVertical);
            yAxisGraphLabelLp.LeftMargin = 10;
            yAxisGraphLabelLp.Width = 80;
            yAxisGraphLabelLp.AddRule(LayoutRules.AlignParentBottom);
            yAxisGraphLabelLp.AddRule(LayoutRules.AlignParentTop);
            // If an anchor view is gone, its rule falls back to the parent as the anchor.
            yAxisGraphLabelLp.AlignWithParent = true;

            // update
            this.Graph.LayoutParameters = graphLp;
            this.headingGraphLabel.LayoutParameters = headingGraphLabelLp;
            this.yAxisGraphLabel.LayoutParameters = yAxisGraphLabelLp;
        }

        protected override void BindViewElements()
        {
            var bindingSet = this.CreateBindingSet<AverageTripDurationDetailsWidget, AverageTripDurationDetailsViewModel>();

            // Only the header bindings and DataList state OneWay; the rest use the default binding
            // mode.
            bindingSet.Bind(this.Header.WidgetTitle).For(c => c.Text).To(vm => vm.WidgetTitle).OneWay();
            bindingSet.Bind(this.Header.Toolbar).For(v => v.BindWidgetHeaderButtons()).To(vm => vm.WidgetHeaderButtons).OneWay();
            bindingSet.Bind(this.Graph).For(c => c.DataList).To(vm => vm.DataList).OneWay();
            bindingSet.Bind(this.headingGraphLabel).For(c => c.Text).To(vm => vm.GraphLabelTop);
            bindingSet.Bind(this.yAxisGraphLabel).For(c => c.Text).To(vm => vm.GraphLabelY);
            bindingSet.Bind(this.Graph).For(c => c.BindVisible()).To(vm => vm.ShowGraph);
            bindingSet.Bind(this.ProgressModal).For(c => c.IsLoading).To(vm => vm.IsLoadingGraph);
            bindingSet.Bind(this.EmptyMessageLabel).For(c => c.Text).To(vm => vm.EmptyMessage);
            // ShowGraph drives both the graph and the empty message, with the message's value
            // inverted, so only one of them is visible at a time.
            bindingSet.Bind(this.EmptyMessageLayout).For(c => c.BindVisible()).To(vm => vm.ShowGraph).WithConversion<Core.Converters.InvertedBooleanValueConverter>();
            bindingSet.Bind(this.ToggleLabel).For(c => c.Text).To(vm => vm.ToggleLabel);
            bindingSet.Bind(this.ToggleHighlightedLabel).For(c => c.Text).To(vm => vm.ToggleLabelHighlighted);

            // While IsViewingLeast is true the highlighted label uses the accent colour; otherwise
            // it uses fire-brick red.
            bindingSet.Bind(this.ToggleHighlightedLabel).For(v => v.BindTextColor()).To(vm => vm.IsViewingLeast).WithDictionaryConversion(
                new System.Collections.Generic.Dictionary<bool, Android.Graphics.Color>
                {
                        { true, SharedColors.AccentColor.ToPlatformColor() },
                        { false, SharedColors.FireBrickRed.ToPlatformColor() },
                });

            // Both toggle labels run ToggleCommand, so tapping either one switches the view.
            bindingSet.Bind(this.ToggleLabel).For(c => c.BindClick()).To(vm => vm.ToggleCommand);
            bindingSet.Bind(this.ToggleHighlightedLabel).For(c => c.BindClick()).To(vm => vm.ToggleCommand);

            // None of the bindings above take effect until Apply is called.
            bindingSet.Apply();
        }
    }
}
