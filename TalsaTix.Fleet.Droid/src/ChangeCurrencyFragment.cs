/*
 * Shows a currency search screen whose search box is bound to ChangeCurrencyViewModel: text in the
 * box feeds SearchString, and the placeholder text comes from FilterBoxLocalization.
 */
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Android.Views;
using TalsaTix.Fleet.Droid.Extensions;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using TalsaTix.Fleet.Core.ViewModels.Common;


namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// Shown inside the content_frame of NavigationContainerViewModel and pushed on the back stack,
    /// so going back returns to the previous fragment.
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, addToBackStack: true)]
    public class ChangeCurrencyFragment : BaseFragment<ChangeCurrencyViewModel>
    {
        View _view;
        EditText _search;

        protected override int FragmentLayoutId => Resource.Layout.ChangeCurrencyFragment;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            _search = _view.FindViewById<EditText>(Resource.Id.searchBox);

            // Must run after _search is found, because the binding set targets that field.
            BindView();

            return _view;
        }

        public void BindView()
        {
            var set = this.CreateBindingSet<ChangeCurrencyFragment, ChangeCurrencyViewModel>();

            // The box's Text is bound to SearchString, so edits in the box reach the view model.
            set.Bind(_search).For(v => v.Text).To(vm => vm.SearchString);

            set.Bind(_search).For(v => v.Hint).To(vm => vm.FilterBoxLocalization);

            set.Apply();
        }
    }
}
