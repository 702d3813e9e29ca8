/*
 * Shows a searchable list of date choices and ties it to DashboardDateSelectionViewModel.
 * OnCreateView inflates the layout named by FragmentLayoutId through the base class and looks up
 * the list and search box. BindView then links them to the view model, so the search text, its
 * hint, the listed items and the selected item all come from or go to the view model.
 */
using Android.OS;
using Android.Views;
using TalsaTix.Fleet.Core.ViewModels.Dashboard;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace TalsaTix.Fleet.Droid.Views.Dashboard
{
    /// <summary>
    /// Presented in the content frame of the navigation container and pushed on the back stack, so
    /// Back returns to the previous screen.
    /// </summary>
    [MvxFragmentPresentation(typeof(TalsaTix.Fleet.Core.ViewModels.Navigation.NavigationContainerViewModel), Resource.Id.content_frame, addToBackStack: true)]
    public class DashboardDateSelectionFragment : BaseFragment<DashboardDateSelectionViewModel>
    {
        private Android.Views.View _view;
        private Android.Widget.EditText _search;
        private MvvmCross.Platforms.Android.Binding.Views.MvxListView _list;

        protected override int FragmentLayoutId => Resource.Layout.fragmentgraphselection;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = base.OnCreateView(inflater, container, savedInstanceState);
            _list = _view.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.listviewrows);
            _search = _view.FindViewById<Android.Widget.EditText>(Resource.Id.editTextSearch);

            // Must follow the FindViewById calls, since the bindings target _list and _search.
            BindView();

            return _view;
        }

        public void BindView()
        {
            var bindingSet = this.CreateBindingSet<DashboardDateSelectionFragment, DashboardDateSelectionViewModel>();
            bindingSet.Bind(this._search).For(v => v.Text).To(vm => vm.SearchString);
            bindingSet.Bind(this._search).For(v => v.Hint).To(vm => vm.FilterBoxLocalization);

            bindingSet.Bind(_list).For(v => v.ItemsSource).To(vm => vm.FilteredList);
            bindingSet.Bind(_list).For(v => v.SelectedItem).To(vm => vm.SelectedItem);
            bindingSet.Apply();
        }
    }
}
