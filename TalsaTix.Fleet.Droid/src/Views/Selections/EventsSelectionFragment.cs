/*
 * Declares the event selection screen, placed in content_frame of the NavigationContainerViewModel
 * host, added to the back stack, and built from selections_events_view.
 */
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Core.ViewModels.Selections;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TalsaTix.Fleet.Droid.Views.Selections
{
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, true)]
    public class EventsSelectionFragment : SelectionsBaseView<EventsViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.selections_events_view;
    }
}
