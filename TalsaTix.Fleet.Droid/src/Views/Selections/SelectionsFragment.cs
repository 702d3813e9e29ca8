/*
 * Shows the list of selection options from SelectionsViewModel, where tapping a row runs
 * ItemSelectedCommand. It also implements IOnBackListener, so a back press is answered by whether
 * an organisation has been selected.
 */
using Android.OS;
using Android.Views;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Core.ViewModels.RegionalSettings;
using TalsaTix.Fleet.Core.ViewModels.Selections;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using TalsaTix.Fleet.Droid.Views.Utils;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TalsaTix.Fleet.Droid.Views.Selections
{
    [MvxFragmentPresentation(containerViewModelType: typeof(NavigationContainerViewModel), containerId: Resource.Id.content_frame, AddToBackStack = true, PopBackStack = MvvmCross.Platforms.Android.Presenters.Attributes.MvxPopBackStack.PopThisOnly)]
    public class SelectionsFragment : BaseFragment<SelectionsViewModel>, IOnBackListener
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_selection;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            var listView = view.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.lstSelection);

            var set = this.CreateBindingSet<SelectionsFragment, SelectionsViewModel>();
            set.Bind(listView).For(v => v.ItemsSource).To(vm => vm.SelectionOptions);
            set.Bind(listView).For(v => v.ItemClick).To(vm => vm.ItemSelectedCommand);
            // Apply activates both list bindings, so add any new binding above it.
            set.Apply();
            return view;
        }

        /// <summary>
        /// Returns NotHandled once ViewModel.OrgSelected is true and RequiredCloseCheck otherwise.
        /// It reads ViewModel directly, so the view model must already be attached when this runs.
        /// </summary>
        public BackState HandleBack()
        {
            if (ViewModel.OrgSelected)
            {
                return BackState.NotHandled;
            }
            else
            {
                return BackState.RequiredCloseCheck;
            }
        }
    }
}
