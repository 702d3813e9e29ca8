/*
 * Builds a dashboard chart widget in code as a RelativeLayout, positions its children with
 * relative rules and binds them through an MvvmCross binding context. InitializeGraph fixes the
 * order. CreateViewElements adds the header, the optional toggle label and legend, the subclass
 * graph, the empty-message overlay and the progress modal. LayoutViewElements then adjusts the
 * layout parameters those AddView calls produced, and BindViewElements creates the subclass
 * bindings last. The two constructor flags decide whether the optional views exist, and any method
 * that touches those views assumes its flag was set.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Droid.Controls;
using MvvmCross.Binding.BindingContext;
using Xamarin.Essentials;
using Com.Telerik.Widget.Primitives.Legend;

namespace TalsaTix.Fleet.Droid.Views.Dashboard
{
    /// <summary>
    /// T is the type stored in ViewModel and S is the type argument of the graph view held in
    /// Graph; the owner sets ViewModel, this class never does.
    /// </summary>
    public abstract class DashboardWidgetBase<T, S> : RelativeLayout, IMvxBindingContextOwner
    {
        /// <summary>
        /// Both flags are fixed at construction; when one is false its views are never created and
        /// their properties stay null.
        /// </summary>
        private readonly bool addLegendView;
        private readonly bool addToggleLabel;

        private ImageView emptyMessageImage;

        public T ViewModel { get; set; }
        public IMvxBindingContext BindingContext { get; set; }

        protected Context WidgetContext { get; set; }
        protected LinearLayout ToggleLabelLayout { get; set; }
        protected TextView ToggleLabel { get; set; }
        protected TextView ToggleHighlightedLabel { get; set; }
        protected RadLegendView LegendView { get; set; }
        protected ProgressModal ProgressModal { get; set; }
        protected RelativeLayout EmptyMessageLayout { get; set; }
        protected TextView EmptyMessageLabel { get; set; }
        protected DashboardGraphBaseView<S> Graph { get; set; }
        protected DashboardWidgetHeader Header { get; set; }

        /// <summary>
        /// Only the binding context is created here so the owner can set its DataContext first; no
        /// child view exists until InitializeGraph runs.
        /// </summary>
        protected DashboardWidgetBase(Context context, bool addLegendView = false, bool addToggleLabel = false) : base(context)
        {
            WidgetContext = context;
            BindingContext = new MvxBindingContext();
            this.addLegendView = addLegendView;
            this.addToggleLabel = addToggleLabel;
        }

        protected abstract void CreateGraphWidget();

        protected abstract void BindViewElements();

        protected virtual void CreateViewElements()
        {
            // Each child that a rule must refer to gets an id from GenerateViewId, because
            // RelativeLayout rules such as Below and Above name siblings by id.
            Header = new DashboardWidgetHeader(Context) { Id = GenerateViewId() };
            AddView(Header);

            if (addToggleLabel)
            {
                // A vertical layout with center gravity stacks the plain label above the
                // highlighted one, both centered.
                ToggleLabelLayout = new LinearLayout(WidgetContext) { Id = GenerateViewId(), Orientation = Orientation.Vertical };
                ToggleLabelLayout.SetGravity(GravityFlags.Center);

                ToggleLabel = new TextView(WidgetContext) { Id = GenerateViewId() };
                // Dip units keep both labels at 17 regardless of the user's font scale.
                ToggleLabel.SetTextSize(ComplexUnitType.Dip, 17);

                ToggleHighlightedLabel = new TextView(WidgetContext) { Id = GenerateViewId() };
                ToggleHighlightedLabel.SetTextSize(ComplexUnitType.Dip, 17);

                ToggleLabelLayout.AddView(ToggleLabel);
                ToggleLabelLayout.AddView(ToggleHighlightedLabel);
                AddView(ToggleLabelLayout);
            }

            if (addLegendView)
            {
                LegendView = new RadLegendView(WidgetContext)
                {
                    Id = GenerateViewId(),
                    LegendOrientation = 0,
                    LegendItemFontSize = 10,
                    LegendItemFontColor = SharedColors.GreyText.ToPlatformColor()
                };
                AddView(LegendView);
            }

            // The graph is added after the header, toggle and legend and before the overlay and
            // modal; RelativeLayout draws later children on top, so those two cover the graph.
            CreateGraphWidget();

            // Clickable so that touches on the overlay are consumed instead of reaching the graph
            // underneath it.
            EmptyMessageLayout = new RelativeLayout(WidgetContext) { Clickable = true };
            EmptyMessageLayout.SetBackgroundColor(SharedColors.LighterGrey.ToPlatformColor());
            emptyMessageImage = new ImageView(WidgetContext) { Id = GenerateViewId() };
            emptyMessageImage.SetImageResource(Resource.Drawable.empty_message_icon);
            EmptyMessageLayout.AddView(emptyMessageImage);
            EmptyMessageLabel = new TextView(WidgetContext) { Id = GenerateViewId(), TextAlignment = TextAlignment.Center };
            EmptyMessageLabel.SetTextColor(SharedColors.GreyText.ToPlatformColor());
            EmptyMessageLabel.TextSize = 18;
            EmptyMessageLabel.Gravity = GravityFlags.CenterHorizontal;
            EmptyMessageLayout.AddView(EmptyMessageLabel);
            AddView(EmptyMessageLayout);

            // Added last, so it is drawn above every other child.
            ProgressModal = new ProgressModal(Context);
            AddView(ProgressModal);
        }

        /// <summary>
        /// The order matters: layout casts LayoutParameters that exist only after AddView, and
        /// bindings need the views. The fragment sets the DataContext before calling this.
        /// </summary>
        public void InitializeGraph()
        {
            CreateViewElements();
            LayoutViewElements();
            BindViewElements();
        }

        /// <summary>
        /// Only valid when the widget was built with the toggle label flag; otherwise
        /// ToggleLabelLayout is null. Not called by the base layout, so subclasses that enable the
        /// label must call it themselves.
        /// </summary>
        protected void LayoutToggleLabelLayout()
        {
            // The casts work because AddView in CreateViewElements gave each child default
            // parameters of its parent's type, RelativeLayout for the layout and LinearLayout for
            // the two labels; called before that, they fail.
            var toggleLabelLayoutLayoutParams = (LayoutParams)ToggleLabelLayout.LayoutParameters;
            // Placed under the header, centered horizontally and sized to its content.
            toggleLabelLayoutLayoutParams.AddRule(LayoutRules.Below, Header.Id);
            toggleLabelLayoutLayoutParams.AddRule(LayoutRules.CenterHorizontal);
            toggleLabelLayoutLayoutParams.Width = LayoutParams.WrapContent;
            toggleLabelLayoutLayoutParams.Height = LayoutParams.WrapContent;
            ToggleLabelLayout.LayoutParameters = toggleLabelLayoutLayoutParams;

            var toggleLabelParams = (LinearLayout.LayoutParams)ToggleLabel.LayoutParameters;
            toggleLabelParams.Width = LayoutParams.WrapContent;
            toggleLabelParams.Height = LayoutParams.WrapContent;
            toggleLabelParams.Gravity = GravityFlags.Center;

            var toggleHighlightedLabelParams = (LinearLayout.LayoutParams)ToggleHighlightedLabel.LayoutParameters;
            toggleHighlightedLabelParams.Width = LayoutParams.WrapContent;
            toggleHighlightedLabelParams.Height = LayoutParams.WrapContent;
            toggleHighlightedLabelParams.Gravity = GravityFlags.Center;

            // Reassigning the parameters makes Android lay the labels out again with the new
            // values.
            ToggleLabel.LayoutParameters = toggleLabelParams;
            ToggleHighlightedLabel.LayoutParameters = toggleHighlightedLabelParams;
        }

        /// <summary>
        /// The base method positions only the header and the empty-message overlay; overrides must
        /// position the graph, legend and toggle label, and must call this after
        /// CreateViewElements.
        /// </summary>
        protected virtual void LayoutViewElements()
        {
            LayoutParams headerLayoutParams = (LayoutParams)Header.LayoutParameters;
            // Pinned to the top so other children can be placed with Below Header.Id.
            headerLayoutParams.AddRule(LayoutRules.AlignParentTop);
            Header.LayoutParameters = headerLayoutParams;
            
            // Stretched from just below the header to the bottom and both sides, so the overlay
            // covers the graph area and leaves the header visible.
            var emptyMessagelayoutParams = (LayoutParams)EmptyMessageLayout.LayoutParameters;
            emptyMessagelayoutParams.AddRule(LayoutRules.AlignParentLeft);
            emptyMessagelayoutParams.AddRule(LayoutRules.Below, Header.Id);
            emptyMessagelayoutParams.AddRule(LayoutRules.AlignParentRight);
            emptyMessagelayoutParams.AddRule(LayoutRules.AlignParentBottom);
            EmptyMessageLayout.LayoutParameters = emptyMessagelayoutParams;

            var emptyMessageLabelParams = (LayoutParams)EmptyMessageLabel.LayoutParameters;
            emptyMessageLabelParams.AddRule(LayoutRules.CenterVertical);
            emptyMessageLabelParams.AddRule(LayoutRules.CenterHorizontal);
            // Margins are in pixels and keep long wrapped messages away from the edges.
            emptyMessageLabelParams.LeftMargin = 20;
            emptyMessageLabelParams.RightMargin = 20;
            emptyMessageLabelParams.Width = LayoutParams.WrapContent;
            emptyMessageLabelParams.Height = LayoutParams.WrapContent;
            EmptyMessageLabel.LayoutParameters = emptyMessageLabelParams;

            var emptyMessageImageParams = (LayoutParams)emptyMessageImage.LayoutParameters;
            emptyMessageImageParams.AddRule(LayoutRules.CenterHorizontal);
            emptyMessageImageParams.BottomMargin = 25;
            // The label is vertically centered, so the image sits 25 px above it and the pair
            // appears just above the middle.
            emptyMessageImageParams.AddRule(LayoutRules.Above, EmptyMessageLabel.Id);
            emptyMessageImageParams.Width = LayoutParams.WrapContent;
            emptyMessageImageParams.Height = LayoutParams.WrapContent;
            emptyMessageImage.LayoutParameters = emptyMessageImageParams;
        }

        /// <summary>
        /// Graph is set by the subclass during CreateGraphWidget, so call this only after
        /// InitializeGraph, as the fragment does for its details widget.
        /// </summary>
        public void SetupLegend()
        {
            Graph.LegendView = LegendView;
        }
    }
}
