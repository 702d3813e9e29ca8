/*
 * Places the driving events bar graph in a dashboard widget, next to a vertical y-axis label, and
 * binds both to DrivingEventsViewModel. CreateGraphWidget builds the two views. LayoutViewElements
 * positions them below the header with relative rules, and BindViewElements wires title, toolbar,
 * data, loading state and empty message. Both of the later methods use the views created in
 * CreateGraphWidget, so they depend on it having run first. The view model's ShowGraph value
 * decides whether the graph or the empty-message layout is visible.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Com.Google.Android.Material.Button;
using TalsaTix.Fleet.Core.Converters;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.DrivingEvents.Main;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Droid.Extensions;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android.Binding;
using Xamarin.Essentials;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.DrivingEvents.Main
{
    public class DrivingEventsWidget : DashboardWidgetBase<DrivingEventsViewModel, DashboardGraphEntity>
    {
        VerticalTextView yAxisGraphLabel;

        public DrivingEventsWidget(Context context) : base(context, false, false)
        {
        }

        protected override void CreateGraphWidget()
        {
            SetBackgroundColor(SharedColors.LighterGrey.ToPlatformColor());

            // The graph gets the widget's ViewModel only here, at creation. The generated Id is
            // needed because the layout rules refer to views by Id.
            Graph = new DrivingEventsGraph(WidgetContext)
            {
                HorizontalScrollBarEnabled = false,
                VerticalScrollBarEnabled = false,
                ViewModel = ViewModel,
                Id = View.GenerateViewId()
            };

            // The label's generated Id is what the graph's RightOf rule points at.
            yAxisGraphLabel = new VerticalTextView(WidgetContext)
            {
                Gravity = GravityFlags.Center,
                TextAlignment = TextAlignment.Center,
                Id = View.GenerateViewId()
            };

            yAxisGraphLabel.SetPadding(0, 0, 0, 0);
            yAxisGraphLabel.SetTextColor(SharedColors.DarkGrey.ToPlatformColor());

            AddView(Graph);
            AddView(yAxisGraphLabel);
        }

        protected override void LayoutViewElements()
        {
            base.LayoutViewElements();

            // The casts assume both views already carry this container's LayoutParams; rules are
            // added to those existing objects and then assigned back.
            var graphBarLayoutParams = (LayoutParams)Graph.LayoutParameters;
            graphBarLayoutParams.AddRule(LayoutRules.Below, Header.Id);
            // The graph sits right of the label, below the header, and stretches to the parent's
            // right edge.
            graphBarLayoutParams.AddRule(LayoutRules.RightOf, yAxisGraphLabel.Id);
            graphBarLayoutParams.AddRule(LayoutRules.AlignParentRight);
            graphBarLayoutParams.AddRule(LayoutRules.CenterVertical);

            var yAxisGraphLabelLayoutParams = (LayoutParams)yAxisGraphLabel.LayoutParameters;
            yAxisGraphLabelLayoutParams.AddRule(LayoutRules.AlignParentLeft);
            yAxisGraphLabelLayoutParams.AddRule(LayoutRules.Below, Header.Id);
            yAxisGraphLabelLayoutParams.AddRule(LayoutRules.CenterVertical);
            // The label is a fixed column 80 wide with a left margin of 10. Aligning it to parent
            // top and bottom makes it span the full height.
            yAxisGraphLabelLayoutParams.LeftMargin = 10;
            yAxisGraphLabelLayoutParams.Width = 80;
            yAxisGraphLabelLayoutParams.AddRule(LayoutRules.AlignParentBottom);
            yAxisGraphLabelLayoutParams.AddRule(LayoutRules.AlignParentTop);
            // AlignWithParent lets the rule that anchors to Header fall back to the parent edge if
            // the header is gone.
            yAxisGraphLabelLayoutParams.AlignWithParent = true;

            Graph.LayoutParameters = graphBarLayoutParams;
            yAxisGraphLabel.LayoutParameters = yAxisGraphLabelLayoutParams;
        }

        protected override void BindViewElements()
        {
            // Bindings registered under this key are cleared before new ones are created, so
            // calling this again does not add duplicate bindings.
            BindingContext.ClearBindings(nameof(DrivingEventsWidget));

            var set = this.CreateBindingSet<DrivingEventsWidget, DrivingEventsViewModel>();

            set.Bind(Header.WidgetTitle).For(c => c.Text).To(vm => vm.WidgetTitle).WithClearBindingKey(nameof(DrivingEventsWidget));
            set.Bind(Header.Toolbar).For(v => v.BindWidgetHeaderButtons()).To(vm => vm.WidgetHeaderButtons).OneWay();
            // DataList flows one way, from the view model to the graph.
            set.Bind(Graph).For(c => c.DataList).To(vm => vm.DataList).OneWay().WithClearBindingKey(nameof(DrivingEventsWidget));
            set.Bind(yAxisGraphLabel).For(c => c.Text).To(vm => vm.GraphLabelY).WithClearBindingKey(nameof(DrivingEventsWidget));

            // bind to control
            set.Bind(Graph).For(c => c.BindVisible()).To(vm => vm.ShowGraph).WithClearBindingKey(nameof(DrivingEventsWidget));
            set.Bind(ProgressModal).For(c => c.IsLoading).To(vm => vm.IsLoadingGraph).WithClearBindingKey(nameof(DrivingEventsWidget));
            set.Bind(EmptyMessageLabel).For(c => c.Text).To(vm => vm.EmptyMessage).WithClearBindingKey(nameof(DrivingEventsWidget));
            // The same ShowGraph value, inverted, drives the empty message layout, so the message
            // shows when the graph is hidden and the other way round.
            set.Bind(EmptyMessageLayout).For(c => c.BindVisible()).To(vm => vm.ShowGraph).WithConversion(new InvertedBooleanValueConverter()).WithClearBindingKey(nameof(DrivingEventsWidget));
            // None of the bindings above take effect until Apply is called.
            set.Apply();
        }
    }
}
