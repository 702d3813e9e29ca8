/*
 * Shows driver selection for notification rules inside the navigation container and reloads the
 * drivers on every resume of the fragment.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using TalsaTix.Fleet.Core.ViewModels.NotificationRules;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.Threading.Tasks;

namespace TalsaTix.Fleet.Droid.Views.NotificationRules
{
    /// <summary>
    /// Fills the container's content frame, and true puts the transaction on the back stack.
    /// </summary>
    [MvxFragmentPresentation(typeof(Core.ViewModels.Navigation.NavigationContainerViewModel), Resource.Id.content_frame, true)]
    public class NotificationDriverSelectionFragment : SelectionsBaseView<NotificationDriverSelectionViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_notification_driver_selections;

        public override void OnResume()
        {
            base.OnResume();
            // The load starts after base.OnResume and runs on the thread pool without being
            // awaited, so resuming is not held up by it.
            Task.Run(() => ViewModel.FetchDrivers(false));
        }
    }
}
