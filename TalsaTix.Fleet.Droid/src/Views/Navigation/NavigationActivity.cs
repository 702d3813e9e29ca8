/*
 * Hosts the navigation container view model. On creation the activity finds its dialog frame and
 * stores itself in a static field. It starts the push messaging service at most once per process,
 * and on a fresh launch on a tablet it goes straight to the map. On each resume it repaints the
 * window background from a color resource before the base resume runs.
 */
using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Views;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Droid.Classes.Helpers;
using Android.Gms.Common;
using Android.Content;
using MvvmCross.Views;
using MvvmCross.Platforms.Android.Presenters;
using TalsaTix.Fleet.Droid.Views.Utils;
using Android.Widget;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Navigation;
using Android.App.Job;
using MvvmCross.Commands;
using TMapViews.Droid.Views;
using Android.Net;
using Android.Locations;
using TMapViews.Models.GeocodeInformation;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Core.ViewModels.Modals.Root;
using TalsaTix.Fleet.Core.Helpers.Interfaces;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using TalsaTix.Fleet.WebApi.Shared.Dto.Common;
using TalsaTix.Fleet.Core.ViewModels.Modals;
using TalsaTix.Fleet.Core.Helpers;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using TalsaTix.Fleet.Droid.Extensions;
using Java.Util;
using TalsaTix.Fleet.Droid.Dialogs.LostDeviceTracking;
using TalsaTix.Fleet.Common;
using static TalsaTix.Fleet.Common.FleetEnum;

namespace TalsaTix.Fleet.Droid.Views.Navigation
{
    /// <summary>
    /// SingleTop reuses an instance already on top of the stack. Screen-size and orientation
    /// changes are handled in place, so rotation does not rerun OnCreate.
    /// </summary>
    [Activity(
        Theme = "@style/Theme.Splash",
        LaunchMode = LaunchMode.SingleTop,
        WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation
    )]
    internal sealed class NavigationActivity : BaseActivity<NavigationContainerViewModel>
    {
        /// <summary>
        /// Static, so it points at the most recently created activity; nothing here clears it.
        /// </summary>
        public static NavigationActivity Instance;
        public FrameLayout DialogFrame;

        /// <summary>
        /// Static guard: once this is set, later OnCreate calls in the same process skip starting
        /// the service.
        /// </summary>
        public static Intent RegistrationIntent;

        protected override int ActivityLayoutId => Resource.Layout.activity_main;
        protected override bool HasBackAllowedCheck => true;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            DialogFrame = FindViewById<FrameLayout>(Resource.Id.dialog_frame);

            Instance = this;

            // If Play Services are missing, nothing is stored, and the check runs again on the
            // next creation.
            if (GooglePlayServicesHelpers.IsPlayServicesAvailable(this) && RegistrationIntent == null)
            {
                RegistrationIntent = new Intent(this, typeof(PushMessagingService));
                StartService(RegistrationIntent);
            }

            // A null bundle means a fresh start rather than a restore, so the map navigation does
            // not repeat when saved state is restored.
            if (bundle == null && this.IsTablet())
            {
                ViewModel.NavigateForMapCommand.Execute();
            }
        }

        protected override void OnResume()
        {
            Window.SetBackgroundDrawable(new ColorDrawable(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.background))));
            base.OnResume();
        }

        /// <summary>
        /// Each of these heights defaults to 25, and this class never updates them.
        /// </summary>
        public int ToolbarHeight { get; set; } = 25;
        public int TabBarHeight { get; set; } = 25;
        public int StatusBarHeight { get; set; } = 25;
    }
}
