/*
 * Shows the notification location selection screen inside the navigation container's content frame
 * and connects its count label, search box and list to NotificationLocationSelectionViewModel.
 * OnCreateView takes the root view from the base class, looks up the three widgets, then binds
 * them all in one set, so the lookups must run before binding.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Core.ViewModels.NotificationRules;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TalsaTix.Fleet.Droid.Views.NotificationRules
{
    /// <summary>
    /// The final true asks MvvmCross to add this fragment to the back stack, so Back returns to the
    /// previous screen.
    /// </summary>
    [MvxFragmentPresentation(
        typeof(NavigationContainerViewModel),
        Resource.Id.content_frame,
        true)]
    public class NotificationLocationSelectionFragment : SelectionsBaseView<NotificationLocationSelectionViewModel>
    {
        /// <summary>
        /// Kept so FindViewElements can search the view returned by the base class.
        /// </summary>
        private View _view;
        private TextView _countDisplay;
        private EditText _searchInput;
        private MvvmCross.Platforms.Android.Binding.Views.MvxListView _selectionsList;

        protected override int FragmentLayoutId => Resource.Layout.fragment_notification_location_selection;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = base.OnCreateView(inflater, container, savedInstanceState);
            FindViewElements();
            // The bindings target the fields filled in by FindViewElements; if this ran first
            // those fields would still be null.
            BindViewElements();
            return _view;
        }

        private void FindViewElements()
        {
            _countDisplay = _view.FindViewById<TextView>(Resource.Id.count_display);
            _searchInput = _view.FindViewById<EditText>(Resource.Id.lightsout_searchbox_input);
            _selectionsList = _view.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.lightsout_selection_list);
        }

        private void BindViewElements()
        {
            var set = this.CreateBindingSet<NotificationLocationSelectionFragment, NotificationLocationSelectionViewModel>();
            set.Bind(_countDisplay).For(v => v.Text).To(vm => vm.SelectedCount);
            set.Bind(_searchInput).For(v => v.Text).To(vm => vm.SearchString);
            set.Bind(_searchInput).For("Hint").To(vm => vm.FilterBoxLocalization);
            set.Bind(_selectionsList).For("ItemsSource").To(vm => vm.FilteredList);
            set.Bind(_selectionsList).For(v => v.Selected).To(vm => vm.SelectedItem);
            // Tapping a row runs SelectedCommand, while the Selected binding keeps the list's
            // selection tied to SelectedItem.
            set.Bind(_selectionsList).For("ItemClick").To(vm => vm.SelectedCommand);
            set.Apply();
        }
    }
}
