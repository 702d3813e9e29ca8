/*
 * Shows asset selection for notification rules inside the navigation container and reloads the
 * assets every time the fragment resumes.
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
    /// Placed in the container's content frame, and the true flag adds the transaction to the back
    /// stack.
    /// </summary>
    [MvxFragmentPresentation(typeof(Core.ViewModels.Navigation.NavigationContainerViewModel), Resource.Id.content_frame, true)]
    public class NotificationAssetSelectionFragment : SelectionsBaseView<NotificationAssetSelectionViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_notification_asset_selections;
        public override void OnResume()
        {
            base.OnResume();
            // The fetch is queued on the thread pool and not awaited, so OnResume returns at once.
            Task.Run(() => ViewModel.FetchAssets(false));
        }
    }
}
