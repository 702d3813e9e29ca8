using MvvmCross;
using MvvmCross.Plugin.Messenger;
using TalsaTix.Fleet.Core.Helpers.Interfaces;
using TalsaTix.Fleet.Core.Messenger;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// The push notification that reached the app in the foreground or opened it, kept as the
    /// shared context's pending notification: the main container then opens the notifications.
    /// </summary>
    public static class SharedContextStatic
    {
        private static ISharedContext Context => Mvx.IoCProvider?.TryResolve<ISharedContext>(out var context) == true ? context : null;

        public static string SerializedNotification
        {
            get => Context?.PendingNotification;
            set
            {
                if (Context == null)
                {
                    return;
                }
                Context.PendingNotification = value;
                if (value != null && Mvx.IoCProvider.TryResolve<IMvxMessenger>(out var messenger))
                {
                    messenger.Publish(new NotificationReceivedMessage(Context, value));
                }
            }
        }

        public static bool NavigateToNotifications => SerializedNotification != null;
    }
}
