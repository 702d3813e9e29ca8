/*
 * Builds the organisation picker. After the base fragment creates the view, it finds the filter
 * box, list and swipe-refresh control and binds each to OrganisationsViewModel. Filtering,
 * selection and refreshing all run through view-model properties and commands rather than code
 * here.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Core.ViewModels.Selections;
using TalsaTix.Fleet.Droid.Controls;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TalsaTix.Fleet.Droid.Views.Selections
{
    [MvxFragmentPresentation(containerViewModelType: typeof(NavigationContainerViewModel), containerId: Resource.Id.content_frame, AddToBackStack = true, PopBackStack = MvvmCross.Platforms.Android.Presenters.Attributes.MvxPopBackStack.PopThisOnly)]
    public class OrganisationsSelectionFragment : BaseFragment<OrganisationsViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_select_org;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base call must come first because the controls are looked up inside the view it
            // returns; if the layout lacks one of these ids, FindViewById gives null and the calls
            // that use it would throw.
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            var filterBox = view.FindViewById<EditText>(Resource.Id.edtFilterBox);
            var listView = view.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.lvDevices);
            var refreshLayout = view.FindViewById<MvxSwipeRefreshLayout>(Resource.Id.srlDevices);
            refreshLayout.SetColorSchemeResources(Resource.Color.yellowFacility, Resource.Color.yellowSwipeRefreshLayout, Resource.Color.blackSwipeRefreshLayout, Resource.Color.grayDarkSwipeRefreshLayout);

            var set = this.CreateBindingSet<OrganisationsSelectionFragment, OrganisationsViewModel>();
            set.Bind(listView).For(v => v.ItemsSource).To(vm => vm.FilteredList);
            // A tapped row runs SelectAndBackCommand with that row's item as the command
            // parameter.
            set.Bind(listView).For(v => v.ItemClick).To(vm => vm.SelectAndBackCommand);
            // The box's text is tied to SearchString, and its hint text comes from the view model
            // instead of the layout.
            set.Bind(filterBox).For(v => v.Text).To(vm => vm.SearchString);
            set.Bind(filterBox).For(v => v.Hint).To(vm => vm.FilterBoxLocalization);
            set.Bind(refreshLayout).For(v => v.RefreshCommand).To(vm => vm.RefreshCommand);
            // Binding Refreshing lets the view model show or hide the spinner through
            // IsRefreshing.
            set.Bind(refreshLayout).For(v => v.Refreshing).To(vm => vm.IsRefreshing);

            // None of the bindings above take effect until Apply runs, so any new binding must be
            // added before this line.
            set.Apply();
            return view;
        }
    }
}
