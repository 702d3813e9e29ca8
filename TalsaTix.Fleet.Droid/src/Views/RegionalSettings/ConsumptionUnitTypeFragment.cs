/*
 * Shows the consumption unit type screen in the navigation container's content frame and ties its
 * search box to ConsumptionUnitTypeViewModel. OnCreateView finds the box by id, then BindView
 * connects its text and hint.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Core.ViewModels.RegionalSettings;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TalsaTix.Fleet.Droid.Views.RegionalSettings
{
    /// <summary>
    /// The true argument adds the fragment to the MvvmCross back stack, so Back returns to the
    /// prior screen.
    /// </summary>
    [MvxFragmentPresentation(
        typeof(NavigationContainerViewModel),
        Resource.Id.content_frame,
        true)]
    public class ConsumptionUnitTypeFragment : BaseFragment<ConsumptionUnitTypeViewModel>
    {
        private EditText _search;
        protected override int FragmentLayoutId => Resource.Layout.fragment_consumption_unit_type;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            _search = view.FindViewById<EditText>(Resource.Id.search);
            // Must follow the lookup above, since the bindings target _search.
            BindView();
            return view;
        }

        public void BindView()
        {
            var set = this.CreateBindingSet<ConsumptionUnitTypeFragment, ConsumptionUnitTypeViewModel>();
            set.Bind(_search).For(v => v.Text).To(vm => vm.SearchString);
            set.Bind(_search).For(v => v.Hint).To(vm => vm.FilterBoxLocalization);
            // None of the bindings take effect until Apply runs. After that, typed text feeds
            // SearchString and the hint shows FilterBoxLocalization.
            set.Apply();
        }

    }
}
