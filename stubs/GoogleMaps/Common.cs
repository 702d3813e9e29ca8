// Stands in for Google Play services Base (Android.Gms.Common): availability, a device setting (present by default).
using Android.Content;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0, ServiceMissing = 1;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int DeviceStatus { get; set; } = ConnectionResult.Success;

        public int IsGooglePlayServicesAvailable(Context context) => DeviceStatus;
    }
}
