/*
 * Shows the driver selection screen with a subscription banner bound to the view model. After the
 * base view is built, the banner layout and two text views are found. Their texts are bound to the
 * banner text properties, visibility to the top text, and colors to SubscriptionState.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Core.ViewModels.Selections;
using TalsaTix.Fleet.Droid.Converters;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;

namespace TalsaTix.Fleet.Droid.Views.Selections
{
    /// <summary>
    /// Hosted in content_frame of the NavigationContainerViewModel screen and pushed onto the back
    /// stack.
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, true)]
    public class DriversSelectionFragment : SelectionsBaseView<DriversViewModel>
    {
        #region Prop

        LinearLayout MainLayout;
        TextView MainTopTextView;
        TextView MainBottomTextView;

        protected override int FragmentLayoutId
        {
            get { return Resource.Layout.selections_drivers_view; }
        }
        #endregion

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base call must run first, because it returns the root view that the lookups
            // below search.
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            MainLayout = view.FindViewById<LinearLayout>(Resource.Id.main_layout);
            MainTopTextView = view.FindViewById<TextView>(Resource.Id.main_layout_top_text_tv);
            MainBottomTextView = view.FindViewById<TextView>(Resource.Id.main_layout_bottom_text_tv);

            var set = this.CreateBindingSet<DriversSelectionFragment, DriversViewModel>();


            set.Bind(MainTopTextView).For(v => v.Text).To(vm => vm.SubscriptionBannerTopText);
            set.Bind(MainBottomTextView).For(v => v.Text).To(vm => vm.SubscriptionBannerBottomText);

            // Only the top text decides whether the banner shows. IsLight is passed once as the
            // converter parameter, so this binding ignores later changes to it.
            set.Bind(MainLayout).For(v => v.BindVisible())
                .To(vm => vm.SubscriptionBannerTopText).WithConversion(new SubscriptionBannerVisibilityConverter(), ViewModel.SharedContext.IsLight);

            set.Bind(MainLayout).For(c => c.BindBackgroundColor())
                .To(vm => vm.SubscriptionState).WithConversion(new SubscriptionBannerBackgroundColorConverter());


            set.Bind(MainTopTextView).For(c => c.BindTextColor())
            .To(vm => vm.SubscriptionState).WithConversion(new SubscriptionBannerTextColorConverter());
            set.Bind(MainBottomTextView).For(c => c.BindTextColor())
            .To(vm => vm.SubscriptionState).WithConversion(new SubscriptionBannerTextColorConverter());



            // The bindings only become live here, after every one has been added to the set.
            set.Apply();
            return view;
        }



    }
}
