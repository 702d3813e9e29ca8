using Android.Widget;
using TalsaTix.Fleet.Droid.Extensions;

namespace TalsaTix.Fleet.Droid.Classes.Common
{
    public static class VisibilityExtensions
    {
        /// <summary>
        /// The tab badge's binding: NotificationBadgeTargetBinding, which hides the badge at 0 and
        /// shows the count otherwise.
        /// </summary>
        public static string CustomVisibility(this TextView badge) => badge.BindNotificationBellButton();
    }
}
