/*
 * Builds a screen for choosing a tracking icon and its colour. It has two grids, each filled by
 * its own adapter that shares the fragment's binding context, and a preview image bound to the
 * view model's SelectedIcon. For each call, an adapter builds a fresh item view. That view creates
 * its own binding context, sets the item as its DataContext, inflates the item template into
 * itself and binds the item's Selected flag to a highlight. Icon items bind their Instance to an
 * image, and colour items turn a hex Colour into the button background through
 * HexToDrawableConverter.
 */
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.ViewModels;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using TalsaTix.Fleet.Droid.Extensions;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System.Linq.Expressions;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// Shown in the content_frame of NavigationContainerViewModel and added to the back stack.
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, addToBackStack: true)]
    public class TrackingIconFragment : BaseFragment<TrackingIconViewModel>, IOnBackListener
    {
        View _view;
        MvxGridView _trackingIconGrid;
        MvxGridView _trackingIconColourGrid;
        TrackingIconColourAdapter _adapterColour;
        ImageView _trackingIconPreview;
        RelativeLayout _previewAsset;

        protected override int FragmentLayoutId => Resource.Layout.TrackingIconFragment;

        public TrackingIconAdapter AdapterIcon { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            _trackingIconGrid = _view.FindViewById<MvxGridView>(Resource.Id.trackingIconGrid);
            // Created with the fragment's binding context cast to the Android-specific interface
            // that MvxAdapter takes; the cast throws if BindingContext is of another type.
            AdapterIcon = new TrackingIconAdapter(Activity, (IMvxAndroidBindingContext)BindingContext);
            // Nested scrolling is turned off so the grid does not take part in nested scrolling
            // with an enclosing scrolling parent.
            _trackingIconGrid.NestedScrollingEnabled = false;
            _trackingIconGrid.Adapter = AdapterIcon;

            _trackingIconColourGrid = _view.FindViewById<MvxGridView>(Resource.Id.trackingIconColourGrid);
            _adapterColour = new TrackingIconColourAdapter(Activity, (IMvxAndroidBindingContext)BindingContext);
            _trackingIconColourGrid.NestedScrollingEnabled = false;
            _trackingIconColourGrid.Adapter = _adapterColour;

            _trackingIconPreview = _view.FindViewById<ImageView>(Resource.Id.trackingIconPreview);

            _previewAsset = _view.FindViewById<RelativeLayout>(Resource.Id.previewAsset);

            var set = this.CreateBindingSet<TrackingIconFragment, TrackingIconViewModel>();

            // The preview follows SelectedIcon through BindIconPreview, the same target the icon
            // items use for their own images.
            set.Bind(_trackingIconPreview).For(v => v.BindIconPreview()).To(vm => vm.SelectedIcon);

            set.Apply();


            return _view;
        }
    }

    public class TrackingIconAdapter : MvxAdapter
    {
        public TrackingIconAdapter(Android.Content.Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        public override int GetItemViewType(int position)
        {
            // With a ViewTypeCount of 1 the list keeps a single pile of recycled views, so this
            // number is never used as an index.
            return 1;
        }

        public override int ViewTypeCount
        {
            get { return 1; }
        }

        /// <summary>
        /// convertView is ignored, so every call builds a new IconSelectorView with its own
        /// bindings instead of rebinding a recycled one.
        /// </summary>
        protected override View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            return new IconSelectorView(Context, dataContext, templateId);
        }

        private class IconSelectorView : FrameLayout, IMvxBindingContextOwner
        {
            public IMvxBindingContext BindingContext { get; set; }

            public IconSelectorView(Android.Content.Context context, object dataContext, int templateId) : base(context)
            {
                // BindingContext stays null until this call, so the call must come before
                // DataContext is assigned. The item, not the fragment's view model, is the source
                // for this view's bindings.
                this.CreateBindingContext();
                BindingContext.DataContext = dataContext;

                // The template is inflated with this view as its root and attached to it, so the
                // lookups below search inside it.
                var view = Inflate(Context, templateId, this);
                var imageViewIconPreview = view.FindViewById<ImageView>(Resource.Id.iconImage);
                var selectionHighlight = view.FindViewById<LinearLayout>(Resource.Id.iconSelectorLayout);

                var set = this.CreateBindingSet<IconSelectorView, TrackingIconEntityViewModel>();

                // The highlight layout follows the item's Selected flag through
                // BindAnimatedVisibility.
                set.Bind(selectionHighlight).For(v => v.BindAnimatedVisibility()).To(vm => vm.Selected);

                set.Bind(imageViewIconPreview).For(v => v.BindIconPreview()).To(vm => vm.Instance);

                set.Apply();
            }
        }
    }

    public class TrackingIconColourAdapter : MvxAdapter
    {
        public TrackingIconColourAdapter(Android.Content.Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        public override int GetItemViewType(int position)
        {
            return 1;
        }

        public override int ViewTypeCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Like the icon adapter, this builds a new ColourPaletteView on every call rather than
        /// reusing convertView.
        /// </summary>
        protected override View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            return new ColourPaletteView(Context, dataContext, templateId);
        }

        private class ColourPaletteView : FrameLayout, IMvxBindingContextOwner
        {
            public IMvxBindingContext BindingContext { get; set; }

            public ColourPaletteView(Android.Content.Context context, object dataContext, int templateId) : base(context)
            {
                this.CreateBindingContext();
                BindingContext.DataContext = dataContext;

                var view = Inflate(Context, templateId, this);
                var layoutButton = view.FindViewById<LinearLayout>(Resource.Id.btnColourPallatePreview);
                // Uses the same highlight id as the icon item template, so both templates name
                // their selection frame iconSelectorLayout.
                var selectionHighlight = view.FindViewById<LinearLayout>(Resource.Id.iconSelectorLayout);

                var set = this.CreateBindingSet<ColourPaletteView, TrackingColourEntityViewModel>();

                set.Bind(selectionHighlight).For(v => v.BindAnimatedVisibility()).To(vm => vm.Selected);

                // HexToDrawableConverter turns Colour into a drawable before it becomes the
                // button's background.
                set.Bind(layoutButton).For(v => v.Background).To(vm => vm.Colour).WithConversion<TalsaTix.Fleet.Droid.Converters.HexToDrawableConverter>();

                set.Apply();
            }
        }
    }
}
