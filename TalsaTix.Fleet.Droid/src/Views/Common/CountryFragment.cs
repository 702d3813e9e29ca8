/*
 * Shows a country list screen in the navigation container's content frame and links its search box
 * to the view model, so that typed text goes to SearchString and the box's hint comes from
 * FilterBoxLocalization. The base fragment inflates the layout named by FragmentLayoutId.
 * OnCreateView then finds the search box and applies the bindings, so the box exists before
 * BindView runs.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using TalsaTix.Fleet.Core.ViewModels.Common;
using TalsaTix.Fleet.Droid.Views.Navigation;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Util;
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaTix.Fleet.Core.ViewModels.Navigation;

namespace TalsaTix.Fleet.Droid.Views.Common
{
    /// <summary>
    /// The third argument adds this fragment's transaction to the back stack when it is shown.
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, true, popBackStackImmediateFlag: MvxPopBackStack.Inclusive)]
    public class CountryFragment : BaseFragment<CountryViewModel>
    {
        private EditText _search;

        protected override int FragmentLayoutId => Resource.Layout.fragment_country;

        public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            View v = base.OnCreateView(inflater, container, savedInstanceState);
            _search = v.FindViewById<EditText>(Resource.Id.et_search);

            BindView();
            return v;
        }

        /// <summary>
        /// Apply attaches both bindings together; _search must already be looked up, which is why
        /// OnCreateView calls this only after FindViewById.
        /// </summary>
        public void BindView()
        {
            var set = this.CreateBindingSet<CountryFragment, CountryViewModel>();
            set.Bind(_search).For(v => v.Text).To(vm => vm.SearchString);
            set.Bind(_search).For(v => v.Hint).To(vm => vm.FilterBoxLocalization);
            set.Apply();
        }

    }
}
