using Android.Widget;

namespace TalsaTix.Fleet.Droid.Extensions
{
    /// <summary>
    /// Supplies only binding target names, and the TextView argument is never read.
    /// </summary>
    internal static class NavbarExtensions
    {
        /// <summary>
        /// Binds the notification bell button.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        internal static string BindNotificationBellButton(this TextView notificationBadgeCountTextView) =>
            "NotificationBell";
    }
}
