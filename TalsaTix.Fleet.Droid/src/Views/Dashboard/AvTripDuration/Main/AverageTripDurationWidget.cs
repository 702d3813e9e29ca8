/*
 * Builds a dashboard card for the average trip duration graph, on a light grey background, with a
 * centred heading above the graph and a vertical y-axis caption to its left. CreateGraphWidget
 * creates and adds the three child views. LayoutViewElements then positions them relative to the
 * base header and to each other. BindViewElements wires them, along with the base header, progress
 * modal and empty-message views, to AverageTripDurationViewModel through MvvmCross. The graph and
 * the empty-message layout are bound to the same ShowGraph flag, one of them inverted, so the
 * message appears only while the graph is hidden.
 */
using Android.Content;
using Android.Views;
using AndroidX.AppCompat.Widget;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Converters;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDuration.Main;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Droid.Extensions;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using Xamarin.Essentials;
 using Android.Widget;
 using AndroidX.Core.Content;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDuration.Main
{
    public class AverageTripDurationWidget : DashboardWidgetBase<AverageTripDurationViewModel, DashboardAverageTripGraphEntity>
    {
        VerticalTextView yAxisGraphLabel;
        TextView headingGraphLabel;
        
        public AverageTripDurationWidget(Context context) : base(context, false, false)
        {
        }

        protected override void CreateGraphWidget()
        {
            SetBackgroundColor(SharedColors.LighterGrey.ToPlatformColor());

            // Generated ids are needed because the RelativeLayout rules in LayoutViewElements
            // refer to these views by id, through Below and RightOf.
            headingGraphLabel = new TextView(WidgetContext)
            {
                Id = View.GenerateViewId()
            };

            headingGraphLabel.SetTextColor(ContextCompat.GetColorStateList(this.Context, Resource.Color.DarkGrey));

            yAxisGraphLabel = new VerticalTextView(WidgetContext)
            {
                Gravity = GravityFlags.Center,
                TextAlignment = TextAlignment.Center,
                Id = View.GenerateViewId(),    
            };

            yAxisGraphLabel.SetPadding(0, 0, 0, 0);

            // The graph is handed the widget's current ViewModel here, while its DataList arrives
            // later through the binding.
            Graph = new AverageTripDurationGraph(WidgetContext)
            {
                HorizontalScrollBarEnabled = false,
                VerticalScrollBarEnabled = false,
                ViewModel = ViewModel,
                Id = View.GenerateViewId()
            };

            AddView(headingGraphLabel);
            AddView(yAxisGraphLabel);
            AddView(Graph);
        }

        protected override void LayoutViewElements()
        {
            // The base layout runs first, so Header is placed before the heading label is anchored
            // below it through Header.Id.
            base.LayoutViewElements();

            // The cast relies on the views having been added to a RelativeLayout parent, which
            // gives them RelativeLayout.LayoutParams.
            var graphHeadingLabelParams = (RelativeLayout.LayoutParams)headingGraphLabel.LayoutParameters;
            graphHeadingLabelParams.AddRule(LayoutRules.Below, Header.Id);
            graphHeadingLabelParams.AddRule(LayoutRules.CenterHorizontal);
            graphHeadingLabelParams.Height = WindowManagerLayoutParams.WrapContent;
           
            var graphParams = (RelativeLayout.LayoutParams) Graph.LayoutParameters;
            graphParams.AddRule(LayoutRules.Below, headingGraphLabel.Id);
            // Anchoring the left edge right of the axis label and the right edge to the parent
            // stretches the graph across the remaining width.
            graphParams.AddRule(LayoutRules.RightOf, yAxisGraphLabel.Id);
            graphParams.AddRule(LayoutRules.AlignParentRight);
            graphParams.AddRule(LayoutRules.CenterVertical);

            var yAxisGraphLabelParams = (RelativeLayout.LayoutParams)yAxisGraphLabel.LayoutParameters;
            yAxisGraphLabelParams.AddRule(LayoutRules.AlignParentLeft);
            yAxisGraphLabelParams.AddRule(LayoutRules.Below, headingGraphLabel.Id);
            yAxisGraphLabelParams.AddRule(LayoutRules.CenterVertical);
            // Layout parameters are in raw pixels, so this 10 margin and 80 width do not scale
            // with screen density.
            yAxisGraphLabelParams.LeftMargin = 10;
            yAxisGraphLabelParams.Width = 80;
            yAxisGraphLabelParams.AddRule(LayoutRules.AlignParentBottom);
            yAxisGraphLabelParams.AddRule(LayoutRules.AlignParentTop);
            // If the heading label is gone, the parent takes its place as the anchor for the Below
            // rule.
            yAxisGraphLabelParams.AlignWithParent = true;

            // Reassigning the layout parameters makes the views request a new layout, so the added
            // rules take effect.
            Graph.LayoutParameters = graphParams;
            headingGraphLabel.LayoutParameters = graphHeadingLabelParams;
            yAxisGraphLabel.LayoutParameters = yAxisGraphLabelParams;
        }

        protected override void BindViewElements()
        {
            // Bindings tagged with this key are removed first, so repeated calls replace the
            // earlier bindings instead of stacking new ones on top.
            BindingContext.ClearBindings(nameof(AverageTripDurationWidget));

            var bindingSet = this.CreateBindingSet<AverageTripDurationWidget, AverageTripDurationViewModel>();
            
            bindingSet.Bind(Header.WidgetTitle).For(c => c.Text).To(vm => vm.WidgetTitle).OneWay().WithClearBindingKey(nameof(AverageTripDurationWidget));

            bindingSet.Bind(Header.Toolbar).For(v => v.BindWidgetHeaderButtons()).To(vm => vm.WidgetHeaderButtons).OneWay();

            bindingSet.Bind(Graph).For(c => c.DataList).To(vm => vm.DataList).OneWay().WithClearBindingKey(nameof(AverageTripDurationWidget));

            bindingSet.Bind(headingGraphLabel).For(c => c.Text).To(vm => vm.GraphLabelTop).WithClearBindingKey(nameof(AverageTripDurationWidget));
            bindingSet.Bind(yAxisGraphLabel).For(c => c.Text).To(vm => vm.GraphLabelY).WithClearBindingKey(nameof(AverageTripDurationWidget));
            
            bindingSet.Bind(Graph).For(c => c.BindVisible()).To(vm => vm.ShowGraph).WithClearBindingKey(nameof(AverageTripDurationWidget));

            bindingSet.Bind(ProgressModal).For(c => c.IsLoading).To(vm => vm.IsLoadingGraph).WithClearBindingKey(nameof(AverageTripDurationWidget));

            bindingSet.Bind(EmptyMessageLabel).For(c => c.Text).To(vm => vm.EmptyMessage).WithClearBindingKey(nameof(AverageTripDurationWidget));
            // The inverted converter shows the empty message whenever ShowGraph is false.
            bindingSet.Bind(EmptyMessageLayout).For(c => c.BindVisible()).To(vm => vm.ShowGraph).WithConversion<InvertedBooleanValueConverter>(null).WithClearBindingKey(nameof(AverageTripDurationWidget));

            // No binding is active until Apply is called.
            bindingSet.Apply();
        }
    }
}
