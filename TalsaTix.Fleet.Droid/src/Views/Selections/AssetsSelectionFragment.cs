/*
 * Shows the asset selection screen with a subscription banner driven by the view model. After the
 * base class returns the root view, the banner layout and its two text views are looked up. Their
 * texts are bound to the banner text properties. The banner's visibility is bound to the top text,
 * and the background and text colors are bound to SubscriptionState.
 */
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views.InputMethods;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using TalsaTix.Fleet.Core.ViewModels.Equipments;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Core.ViewModels.Selections;
using TalsaTix.Fleet.Data.Equipments.Responses;
using TalsaTix.Fleet.Droid.Constants;
using TalsaTix.Fleet.Droid.Converters;
using TalsaTix.Fleet.Droid.Utils;
using TalsaTix.Fleet.Droid.Views.DynamicForms;
using TalsaTix.Fleet.Droid.Views.Equipments.Controls;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities.Util;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;

namespace TalsaTix.Fleet.Droid.Views.Selections
{
    /// <summary>
    /// Placed in content_frame of the NavigationContainerViewModel host and added to the back
    /// stack, so Back returns to the earlier screen.
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, true)]
    public class AssetsSelectionFragment : SelectionsBaseView<AssetsViewModel>
    {
        #region Prop

        LinearLayout MainLayout;
        TextView MainTopTextView;
        TextView MainBottomTextView;


        /// <summary>
        /// Layout for the assets screen; FindViewById below returns null if this layout lacks the
        /// main_layout ids.
        /// </summary>
        protected override int FragmentLayoutId
        {
            get { return Resource.Layout.selections_assets_view; }
        }
        #endregion


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            // This call must come first, because it supplies the root view that the banner views
            // are searched in.
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            MainLayout = view.FindViewById<LinearLayout>(Resource.Id.main_layout);
            MainTopTextView = view.FindViewById<TextView>(Resource.Id.main_layout_top_text_tv);
            MainBottomTextView = view.FindViewById<TextView>(Resource.Id.main_layout_bottom_text_tv);

            var set = this.CreateBindingSet<AssetsSelectionFragment, AssetsViewModel>();


            set.Bind(MainTopTextView).For(v => v.Text).To(vm => vm.SubscriptionBannerTopText);
            set.Bind(MainBottomTextView).For(v => v.Text).To(vm => vm.SubscriptionBannerBottomText);

            // Visibility follows only the top text, not the bottom one. IsLight is read once here
            // as the converter parameter, so later changes to it do not reach this binding, and
            // ViewModel must already be set.
            set.Bind(MainLayout).For(v => v.BindVisible())
                .To(vm => vm.SubscriptionBannerTopText).WithConversion(new SubscriptionBannerVisibilityConverter(), ViewModel.SharedContext.IsLight);

            set.Bind(MainLayout).For(c => c.BindBackgroundColor())
            .To(vm => vm.SubscriptionState).WithConversion(new SubscriptionBannerBackgroundColorConverter());

            // Both text views get their color from the same SubscriptionState rule, each through
            // its own converter instance.
            set.Bind(MainTopTextView).For(c => c.BindTextColor())
            .To(vm => vm.SubscriptionState).WithConversion(new SubscriptionBannerTextColorConverter());
            set.Bind(MainBottomTextView).For(c => c.BindTextColor())
            .To(vm => vm.SubscriptionState).WithConversion(new SubscriptionBannerTextColorConverter());

            // No binding in the set takes effect until Apply runs.
            set.Apply();
            return view;
        }

    }
}
