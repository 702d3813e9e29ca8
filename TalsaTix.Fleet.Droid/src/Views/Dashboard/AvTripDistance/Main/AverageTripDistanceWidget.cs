/*
 * Shows the average trip distance graph as a dashboard widget, with a heading label above it and a
 * vertical Y-axis label to its left, all under the header supplied by the base widget.
 * CreateGraphWidget builds and adds the three views, LayoutViewElements then places them with
 * RelativeLayout rules, and BindViewElements wires them to the view model. Both later methods read
 * the fields CreateGraphWidget sets, so it has to run first.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDistance.Main;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Droid.Extensions;
using MvvmCross.Binding.BindingContext;
using Xamarin.Essentials;
using MvvmCross.Platforms.Android.Binding;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDistance.Main
{
  /// <summary>
  /// Typed on its view model and the graph entity so the base class can expose a matching Graph and
  /// ViewModel.
  /// </summary>
  public class AverageTripDistanceWidget : DashboardWidgetBase<AverageTripDistanceViewModel, DashboardAverageTripGraphEntity>
  {
    /// <summary>
    /// Vertical textview for the graph's Y Axis
    /// </summary>
    private VerticalTextView yAxisGraphLabel;

    /// <summary>
    /// TextView for the main Graph label
    /// </summary>
    private TextView headingGraphLabel;

    /// <summary>
    /// Default constructor of the Graph Widget 
    /// </summary>
    /// <param name="context"></param>
    public AverageTripDistanceWidget(Context context) : base(context, false, false)
    {
    }

    /// <summary>
    /// Create the Graph Widget and the elements to holds it.
    /// </summary>
    protected override void CreateGraphWidget()
    {
      SetBackgroundColor(SharedColors.LighterGrey.ToPlatformColor());

      // Create the TextView for the Main Graph Label with its styles
      headingGraphLabel = new TextView(WidgetContext)
      {
        Id = GenerateViewId()
      };

      // Uses a colour state list from resources rather than a single colour, so the label's text
      // colour can change with the view's state.
      headingGraphLabel.SetTextColor(ContextCompat.GetColorStateList(Context, 
        Resource.Color.dashboardWidgetGraphLabel));

      // Create the vertical TextView for the Graph's Y Axis with its styles
      yAxisGraphLabel = new VerticalTextView(WidgetContext)
      {
        Gravity = GravityFlags.Center,
        TextAlignment = TextAlignment.Center,
        Id = GenerateViewId()
      };

      // Clears any default padding so the rotated text can use the label's full width.
      yAxisGraphLabel.SetPadding(0, 0, 0, 0);

      // Create the Graph Chart
      Graph = new AverageTripDistanceGraph(WidgetContext)
      {
        HorizontalScrollBarEnabled = false,
        VerticalScrollBarEnabled = false,
        ViewModel = ViewModel,
        Id = GenerateViewId()
      };

      // Add views to the parent element
      AddView(headingGraphLabel);
      // Each view is added without explicit parameters; LayoutViewElements later reads the default
      // layout parameters this gives them.
      AddView(yAxisGraphLabel);
      AddView(Graph);
    }

    /// <summary>
    /// Align and place every element in relation of the Widget Parent
    /// </summary>
    protected override void LayoutViewElements()
    {
      // The base layout runs first because the rules below use Header.Id.
      base.LayoutViewElements();

      // The cast only works if the parent assigned RelativeLayout parameters when the view was
      // added.
      var mainGraphLabelLayoutParameters = (headingGraphLabel.LayoutParameters as RelativeLayout
        .LayoutParams);

      // The chain runs from header to heading to graph; the graph and the Y label both hang below
      // the heading.
      mainGraphLabelLayoutParameters.AddRule(LayoutRules.Below, Header.Id);
      mainGraphLabelLayoutParameters.AddRule(LayoutRules.CenterHorizontal);
      mainGraphLabelLayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;

      var graphParameters = (Graph.LayoutParameters as RelativeLayout.LayoutParams);

      graphParameters.AddRule(LayoutRules.Below, headingGraphLabel.Id);
      // The graph fills the space between the Y-axis label and the parent's right edge.
      graphParameters.AddRule(LayoutRules.RightOf, yAxisGraphLabel.Id);
      graphParameters.AddRule(LayoutRules.AlignParentRight);
      graphParameters.AddRule(LayoutRules.CenterVertical);

      var yAxisLabelParameters = (yAxisGraphLabel.LayoutParameters as RelativeLayout
        .LayoutParams);

      yAxisLabelParameters.AddRule(LayoutRules.AlignParentLeft);
      yAxisLabelParameters.AddRule(LayoutRules.Below, headingGraphLabel.Id);
      yAxisLabelParameters.AddRule(LayoutRules.CenterVertical);
      // Layout parameters are in pixels, so the label is 80 px wide plus a 10 px margin whatever
      // the screen density.
      yAxisLabelParameters.LeftMargin = 10;
      yAxisLabelParameters.Width = 80;
      yAxisLabelParameters.AddRule(LayoutRules.AlignParentBottom);
      yAxisLabelParameters.AddRule(LayoutRules.AlignParentTop);
      // If the heading is gone, the parent's edge is used as the anchor for the Below rule
      // instead.
      yAxisLabelParameters.AlignWithParent = true;

      // Apply params
      Graph.LayoutParameters = graphParameters;
      // Reassigning the parameters after editing them makes the views lay out again with the new
      // rules.
      headingGraphLabel.LayoutParameters = mainGraphLabelLayoutParameters;
      yAxisGraphLabel.LayoutParameters = yAxisLabelParameters;
    }

    /// <summary>
    /// Bind element to ViewModel properties
    /// </summary>
    protected override void BindViewElements()
    {
      // Removes bindings made under this key by an earlier call, so binding again does not stack
      // duplicates.
      BindingContext.ClearBindings(nameof(AverageTripDistanceWidget));
      // You must define every bind for future unbinding
      var set = this.CreateBindingSet<AverageTripDistanceWidget, AverageTripDistanceViewModel>();
      set
        .Bind(Header.WidgetTitle)
        .For(c => c.Text)
        .To(vm => vm.WidgetTitle)
        .OneWay()
        .WithClearBindingKey(nameof(AverageTripDistanceWidget));
      // This binding has no clear key, so the ClearBindings call above does not remove it.
      set
        .Bind(Header.Toolbar)
        .For(v => v.BindWidgetHeaderButtons())
        .To(vm => vm.WidgetHeaderButtons)
        .OneWay();
      set
        .Bind(Graph)
        .For(c => c.DataList)
        .To(vm => vm.DataList)
        .OneWay()
        .WithClearBindingKey(nameof(AverageTripDistanceWidget));
      // No mode is set here, so the binding's default mode applies.
      set
        .Bind(headingGraphLabel)
        .For(c => c.Text)
        .To(vm => vm.GraphLabelTop)
        .WithClearBindingKey(nameof(AverageTripDistanceWidget));
      set
        .Bind(yAxisGraphLabel)
        .For(c => c.Text)
        .To(vm => vm.GraphLabelY)
        .WithClearBindingKey(nameof(AverageTripDistanceWidget));
      set
        .Bind(Graph)
        .For(c => c.BindVisible())
        .To(vm => vm.ShowGraph)
        .WithClearBindingKey(nameof(AverageTripDistanceWidget));
      set
        .Bind(ProgressModal)
        .For(c => c.IsLoading)
        .To(vm => vm.IsLoadingGraph)
        .WithClearBindingKey(nameof(AverageTripDistanceWidget));
      set
        .Bind(EmptyMessageLabel)
        .For(c => c.Text)
        .To(vm => vm.EmptyMessage)
        .WithClearBindingKey(nameof(AverageTripDistanceWidget));
      // The same ShowGraph value drives the graph and, inverted, the empty message, so only one of
      // them is visible at a time.
      set
        .Bind(EmptyMessageLayout)
        .For(c => c.BindVisible())
        .To(vm => vm.ShowGraph)
        .WithConversion<Core.Converters.InvertedBooleanValueConverter>()
        .WithClearBindingKey(nameof(AverageTripDistanceWidget));
      // Nothing is bound until Apply runs.
      set.Apply();
    }
  }
}
