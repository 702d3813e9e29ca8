/*
 * Declares the map refresh rates screen as a fragment for MapRefreshRatesViewModel; its only code
 * is the layout id it hands to BaseFragment, and it sets up no bindings of its own.
 */
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Core.ViewModels.RegionalSettings;
using TalsaTix.Fleet.Core.ViewModels.Selections;
using TalsaTix.Fleet.Droid.Controls;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TalsaTix.Fleet.Droid.Views.RegionalSettings
{
    /// <summary>
    /// Shown inside the navigation container's content frame and added to the back stack, so a back
    /// press removes only this fragment.
    /// </summary>
    [MvxFragmentPresentation(containerViewModelType: typeof(NavigationContainerViewModel), containerId: Resource.Id.content_frame, AddToBackStack = true, PopBackStack = MvvmCross.Platforms.Android.Presenters.Attributes.MvxPopBackStack.PopThisOnly)]
    public class MapRefreshRatesFragment : BaseFragment<MapRefreshRatesViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_map_refresh_rates;
    }
}
