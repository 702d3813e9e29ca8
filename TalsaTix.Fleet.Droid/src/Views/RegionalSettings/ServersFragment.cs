/*
 * Declares the server settings screen as a fragment for ServersViewModel, giving BaseFragment only
 * its layout id, with the same back-stack presentation as the other settings fragments.
 */
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Core.ViewModels.RegionalSettings;
using TalsaTix.Fleet.Droid.Views.Selections;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TalsaTix.Fleet.Droid.Views.RegionalSettings
{
    [MvxFragmentPresentation(containerViewModelType: typeof(NavigationContainerViewModel), containerId: Resource.Id.content_frame, AddToBackStack = true, PopBackStack = MvvmCross.Platforms.Android.Presenters.Attributes.MvxPopBackStack.PopThisOnly)]
    public class ServersFragment : BaseFragment<ServersViewModel>
    {
        /// <summary>
        /// The layout name does not follow the class name, so look for fragment_server_config when
        /// changing this screen.
        /// </summary>
        protected override int FragmentLayoutId => Resource.Layout.fragment_server_config;
    }
}
