/*
 * Builds a dashboard widget that shows an average-trip-distance graph, with a heading above it and
 * a vertical y-axis label on its left, on top of a base widget that supplies the header, toggle
 * labels, progress modal and empty-message views. CreateGraphWidget creates and adds the three
 * views. LayoutViewElements then chains them with RelativeLayout rules that refer to each other's
 * ids. BindViewElements ties them and the inherited views to the view model through one MvvmCross
 * binding set.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;

using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Converters;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDistance.Details;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Droid.Extensions;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;

using Xamarin.Essentials;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDistance.Details
{
    public class AverageTripDistanceDetailsWidget : DashboardWidgetBase<AverageTripDistanceDetailsViewModel, DashboardAverageTripGraphEntity>
    {
        VerticalTextView yAxisGraphLabel;
        TextView headingGraphLabel;

        public AverageTripDistanceDetailsWidget(Context context) : base(context, false, true) {}

        protected override void CreateGraphWidget()
        {
            // Each view gets a generated id because the RelativeLayout rules in LayoutViewElements
            // locate their anchors by Id.
            headingGraphLabel = new TextView(WidgetContext) { Id = View.GenerateViewId() };
            headingGraphLabel.SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Color.black));
            yAxisGraphLabel = new VerticalTextView(WidgetContext) { Gravity = GravityFlags.Center, TextAlignment = TextAlignment.Center, Id = View.GenerateViewId() };
            yAxisGraphLabel.SetPadding(0, 0, 0, 0);
            // The graph takes the widget's ViewModel when it is created, so it holds whatever
            // ViewModel is set at this moment.
            Graph = new AverageTripDistanceDetailsGraph(WidgetContext) { HorizontalScrollBarEnabled = false, VerticalScrollBarEnabled = false, ViewModel = ViewModel, Id = View.GenerateViewId() };
            AddView(headingGraphLabel);
            AddView(yAxisGraphLabel);
            AddView(Graph);
        }

        /// <summary>
        /// The casts assume each view's LayoutParameters is already a RelativeLayout.LayoutParams.
        /// Before AddView has run, the property is null and the cast result would throw on first
        /// use, so CreateGraphWidget must run first.
        /// </summary>
        protected override void LayoutViewElements()
        {
            base.LayoutViewElements();
            // The toggle layout is positioned first because the heading is placed below
            // ToggleLabelLayout.Id.
            LayoutToggleLabelLayout();

            var headingGraphLabelLayoutParams = (RelativeLayout.LayoutParams)headingGraphLabel.LayoutParameters;
            headingGraphLabelLayoutParams.AddRule(LayoutRules.Below, ToggleLabelLayout.Id);
            headingGraphLabelLayoutParams.AddRule(LayoutRules.CenterHorizontal);
            headingGraphLabelLayoutParams.Height = RelativeLayout.LayoutParams.WrapContent;
            // Margins on LayoutParams are in pixels, not dp, so this 50 gap changes with screen
            // density.
            headingGraphLabelLayoutParams.TopMargin = 50;

            var graphLayoutParams = (RelativeLayout.LayoutParams)Graph.LayoutParameters;
            graphLayoutParams.AddRule(LayoutRules.Below, headingGraphLabel.Id);
            // Together with AlignParentRight, this stretches the graph across the space between
            // the y-axis label and the right edge.
            graphLayoutParams.AddRule(LayoutRules.RightOf, yAxisGraphLabel.Id);
            graphLayoutParams.AddRule(LayoutRules.AlignParentRight);
            graphLayoutParams.AddRule(LayoutRules.CenterVertical);

            var graphLabelYLayoutParams = (RelativeLayout.LayoutParams)yAxisGraphLabel.LayoutParameters;
            graphLabelYLayoutParams.AddRule(LayoutRules.AlignParentLeft);
            graphLabelYLayoutParams.AddRule(LayoutRules.Below, headingGraphLabel.Id);
            graphLabelYLayoutParams.AddRule(LayoutRules.CenterVertical);
            graphLabelYLayoutParams.LeftMargin = 10;
            // A fixed 80-pixel column holds the rotated label; the graph's RightOf rule starts
            // after it.
            graphLabelYLayoutParams.Width = 80;
            graphLabelYLayoutParams.AddRule(LayoutRules.AlignParentBottom);
            graphLabelYLayoutParams.AddRule(LayoutRules.AlignParentTop);
            // If the heading anchor is missing (View.Gone), the Below rule falls back to aligning
            // with the parent instead.
            graphLabelYLayoutParams.AlignWithParent = true;

            // Reassigning the params requests a new layout pass, so the rules added above take
            // effect.
            Graph.LayoutParameters = graphLayoutParams;
            headingGraphLabel.LayoutParameters = headingGraphLabelLayoutParams;
            yAxisGraphLabel.LayoutParameters = graphLabelYLayoutParams;
        }

        /// <summary>
        /// Bindings registered with the clear key are removed first, so a second call does not
        /// stack duplicates. The toolbar and toggle bindings have no key and are not removed that
        /// way.
        /// </summary>
        protected override void BindViewElements()
        {
            // Clear bindings
            BindingContext.ClearBindings(nameof(AverageTripDistanceDetailsWidget));

            var set = this.CreateBindingSet<AverageTripDistanceDetailsWidget, AverageTripDistanceDetailsViewModel>();

            set.Bind<AppCompatTextView>(Header.WidgetTitle)
               .For(c => c.Text)
               .To(vm => vm.WidgetTitle)
               .OneWay()
               .WithClearBindingKey(nameof(AverageTripDistanceDetailsWidget));

            set.Bind<LinearLayout>(Header.Toolbar)
               .For(v => v.BindWidgetHeaderButtons())
               .To(vm => vm.WidgetHeaderButtons)
               .OneWay();

            set.Bind<TextView>(headingGraphLabel)
               .For(c => c.Text)
               .To(vm => vm.GraphLabelTop)
               .WithClearBindingKey(nameof(AverageTripDistanceDetailsWidget));
            // The graph only receives DataList changes from the view model and never writes the
            // list back.
            set.Bind(Graph)
               .For(c => c.DataList)
               .To(vm => vm.DataList)
               .OneWay()
               .WithClearBindingKey(nameof(AverageTripDistanceDetailsWidget));

            set.Bind<VerticalTextView>(yAxisGraphLabel)
               .For(c => c.Text)
               .To(vm => vm.GraphLabelY)
               .WithClearBindingKey(nameof(AverageTripDistanceDetailsWidget));
            // The graph and the empty-message layout both follow ShowGraph, with the inverted
            // converter on the latter. For example, ShowGraph false hides the graph and shows the
            // message, so only one of the two is visible at a time.
            set.Bind(Graph)
               .For(c => c.BindVisible())
               .To(vm => vm.ShowGraph)
               .WithClearBindingKey(nameof(AverageTripDistanceDetailsWidget));
            set.Bind(ProgressModal)
               .For(c => c.IsLoading)
               .To(vm => vm.IsLoadingGraph)
               .WithClearBindingKey(nameof(AverageTripDistanceDetailsWidget));
            set.Bind(EmptyMessageLabel)
               .For(c => c.Text)
               .To(vm => vm.EmptyMessage)
               .WithClearBindingKey(nameof(AverageTripDistanceDetailsWidget));
            set.Bind(EmptyMessageLayout)
               .For(c => c.BindVisible())
               .To(vm => vm.ShowGraph)
               .WithConversion(new InvertedBooleanValueConverter())
               .WithClearBindingKey(nameof(AverageTripDistanceDetailsWidget));
            set.Bind(ToggleLabel)
               .For(c => c.Text)
               .To(vm => vm.ToggleLabel);
            set.Bind(ToggleHighlightedLabel)
               .For(c => c.Text)
               .To(vm => vm.ToggleLabelHighlighted);
            // The highlighted text is the accent color while IsViewingLeast is true and fire-brick
            // red while it is false.
            set.Bind(ToggleHighlightedLabel)
               .For(c => c.BindTextColor())
               .To(vm => vm.IsViewingLeast)
               .WithDictionaryConversion(new Dictionary<bool, Color>
               {
                   {true, SharedColors.AccentColor.ToPlatformColor()},
                   {false, SharedColors.FireBrickRed.ToPlatformColor()},
               });
            // Both toggle labels raise the same ToggleCommand, so tapping either one flips the
            // view.
            set.Bind(ToggleLabel)
               .For(c => c.BindClick())
               .To(vm => vm.ToggleCommand);
            set.Bind(ToggleHighlightedLabel)
               .For(c => c.BindClick())
               .To(vm => vm.ToggleCommand);


            // None of the bindings described in the set are active until Apply is called.
            set.Apply();
        }
    }
}
