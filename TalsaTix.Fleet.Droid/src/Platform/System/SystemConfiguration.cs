using Android.Content;
using Android.Locations;
using TalsaTix.Fleet.Utilities.Platform.System;

namespace TalsaTix.Fleet.Droid.Platform.System
{
    internal class SystemConfiguration : ISystemConfiguration
    {
        /// <summary>
        /// Whether the device's location (GPS) provider is switched on.
        /// </summary>
        public bool LocationServicesEnabled =>
            ((LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService)).IsProviderEnabled(LocationManager.GpsProvider);
    }
}
