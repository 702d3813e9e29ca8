using Android.App;
using Android.OS;
using MvvmCross.Droid.Support.V7.AppCompat;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// The launcher: shows the splash theme while the setup finishes, then runs the core's app start
    /// (sign-in, or the main container when already signed in). Not kept in the back stack.
    /// </summary>
    [Activity(MainLauncher = true, NoHistory = true, Theme = "@style/Theme.Splash")]
    public class SplashActivity : MvxSplashScreenAppCompatActivity
    {
        /// <summary>
        /// Launched from a push notification, the intent carries its args under "notification"
        /// (see PushMessagingService), and the main container then opens the notifications.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            var notification = Intent?.GetStringExtra("notification");
            if (!string.IsNullOrEmpty(notification))
            {
                SharedContextStatic.SerializedNotification = notification;
            }
            base.OnCreate(bundle);
        }
    }
}
