/*
 * Runs device-level actions against the activity MvvmCross reports as top: opening the system
 * location settings and locking the screen orientation.
 */
using Android.Content;
using Android.Content.PM;

using TalsaTix.Fleet.Utilities.Platform.System;

using MvvmCross;
using MvvmCross.Platforms.Android;

namespace TalsaTix.Fleet.Droid.Platform.System
{
    internal class SystemActions : ISystemActions
    {
        public void TurnOnLocationSettings()
        {
            var intent = new Intent("android.settings.LOCATION_SOURCE_SETTINGS");
            Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity.StartActivity(intent);
        }

        public void ForceLandscape()
        {
            // Orientation is set on the current activity only, so an activity started later keeps
            // its own setting.
            Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity.RequestedOrientation = ScreenOrientation.Landscape;
        }

        public void ForcePortrait()
        {
            Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity.RequestedOrientation = ScreenOrientation.Portrait;
        }
    }
}
