/*
 * Shows a searchable list of cost types inside the navigation container's content frame.
 * OnCreateView lets the base class inflate the layout, finds the filter box and list in it, then
 * binds both to the view model: the box's text and hint, and the list's items and selection.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Transactions;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TalsaTix.Fleet.Droid.Views.Favourites.Transactions
{
    [MvxFragmentPresentation(
        typeof(TalsaTix.Fleet.Core.ViewModels.Navigation.NavigationContainerViewModel),
        Resource.Id.content_frame,
        true)]
    public class CostTypeFragment : BaseFragment<CostTypeViewModel>
    {
        Android.Views.View _view;

        EditText _search;
        MvxListView _list;

        protected override int FragmentLayoutId => Resource.Layout.fragment_costtype;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base class inflates the layout named by FragmentLayoutId, so the lookups below
            // must come after this call.
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            _list = _view.FindViewById<MvxListView>(Resource.Id.costtypelist);
            _search = _view.FindViewById<EditText>(Resource.Id.filter_box);

            // Must run after both fields are set, or the bindings would target null views.
            BindView();

            return _view;
        }

        public void BindView()
        {
            var set = this.CreateBindingSet<CostTypeFragment, CostTypeViewModel>();

            set.Bind(_search).For(v => v.Text).To(vm => vm.SearchString);
            set.Bind(_search).For(v => v.Hint).To(vm => vm.FilterBoxLocalization);

            set.Bind(_list).For(v => v.ItemsSource).To(vm => vm.FilteredList);
            set.Bind(_list).For(v => v.SelectedItem).To(vm => vm.SelectedItem);
            // None of the bindings above take effect until Apply is called.
            set.Apply();
        }
    }
}
