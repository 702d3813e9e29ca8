/*
 * Shows event selection for notification rules inside the navigation container. Unlike the asset
 * and driver screens, it starts no load on resume and only supplies its layout.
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

namespace TalsaTix.Fleet.Droid.Views.NotificationRules
{
    /// <summary>
    /// Uses the same host frame and back-stack behaviour as the other selection fragments.
    /// </summary>
    [MvxFragmentPresentation(typeof(Core.ViewModels.Navigation.NavigationContainerViewModel), Resource.Id.content_frame, true)]
    public class NotificationEventSelectionFragment : SelectionsBaseView<NotificationEventSelectionViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_notification_event_selections;
    }
}
