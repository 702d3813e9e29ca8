/*
 * Presents the notification list screen for a NotificationViewModel as an MvvmCross fragment. The
 * presentation attribute places it in the content_frame container of the activity that hosts
 * NavigationContainerViewModel. Its one member names the layout to use.
 */
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Droid;
using TalsaTix.Fleet.Droid.Views;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using Microsoft.AppCenter.Analytics;
using TalsaTix.Fleet.Core.Constants.Analytics;
using TalsaTix.Fleet.Core.Data;
using TalsaTix.Fleet.Core.Data.Companies;
using TalsaTix.Fleet.Core.Data.Drivers;
using TalsaTix.Fleet.Core.Data.Locations;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.Services.Requests;
using TalsaTix.Fleet.Core.ViewModels;
using TalsaTix.Fleet.Core.ViewModels.Maps;
using TalsaTix.Fleet.Core.ViewModels.Notifications;
using TalsaTix.Fleet.Language;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;
using MvvmCross.Platforms.Android.Views.Fragments;
using TalsaTix.Fleet.Core.Models.Users;
using TalsaTix.Fleet.Core.Constants.Error;
using TalsaTix.Fleet.Core.ViewModels.Account;
using Plugin.CurrentActivity;
using TalsaTix.Fleet.Core.ViewModels.Observations;
using AndroidX.SwipeRefreshLayout.Widget;

namespace TalsaTix.Fleet.Droid.Views.Notifications
{
    /// <summary>
    /// The third attribute argument puts the fragment on the back stack, so Back returns to
    /// whatever content_frame showed before.
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, true)]
    public class NotificationFragment : BaseFragment<NotificationViewModel>
    {
        /// <summary>
        /// Always returns the fragment_notification_list layout resource id; nothing here varies by
        /// state.
        /// </summary>
        protected override int FragmentLayoutId
        {
            get
            {
                return Resource.Layout.fragment_notification_list;
            }
        }
    }
}
