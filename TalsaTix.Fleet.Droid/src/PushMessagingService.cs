using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using Firebase.Messaging;
using TalsaTix.Fleet.Core.Helpers;
using TalsaTix.Fleet.Core.Helpers.Interfaces;
using TalsaTix.Fleet.Core.Managers;
using TalsaTix.Fleet.Data.Settings;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities;
using MvvmCross;
using MvvmCross.Platforms.Android.Core;
using System;
using System.Threading.Tasks;

namespace TalsaTix.Fleet.Droid
{
    [Service(Name = "talsatix.fleet.DroidPushMessagingService", Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    internal class PushMessagingService : FirebaseMessagingService
    {
        // Tag used only for log output.
        private const string TAG = "MyFirebaseIIDService";

        private static string CHANNEL_ID = "TalsaTix_channel_01";
        private static string CHANNEL_NAME = "General";
        private static string GROUP_KEY = "group_key";
        Context context;

        public static string DeviceToken { get; set; }

        private BadgeService _badgeService;
        public override void OnNewToken(string token)
        {
            // Each new token is stored, then compared with the saved one to decide whether to
            // resubscribe.
            base.OnNewToken(token);

            DeviceToken = token;

            Android.Util.Log.Debug(TAG, "Refreshed token: " + token);

            Subscribe();
            SendRegistrationToAppServer();
        }

        void SendRegistrationToAppServer()
        {
            // Runs off the callback thread; the server gets the token only when a user is logged
            // in, otherwise this does nothing.
            Task.Run(async () =>
            {
                if (Mvx.IoCProvider.Resolve<IUserSettings>().IsLoggedIn)
                {
                    await Mvx.IoCProvider.Resolve<IAuthenticationManager>().StoreDeviceToken();
                }
            });
        }

        void Subscribe()
        {
            var userSettings = Mvx.IoCProvider.Resolve<IUserSettings>();

            // Resubscribing to the "global" topic happens only when the token actually changed;
            // the saved DeviceToken must be non-null or this throws.
            if (userSettings.DeviceToken.Equals(DeviceToken))
            {
                return;
            }
            userSettings.DeviceToken = DeviceToken;

            FirebaseMessaging.Instance.SubscribeToTopic("global");
        }

        public override void OnMessageReceived(RemoteMessage remoteMessage)
        {
            try
            {
                // The service can start without the app running, so MvvmCross is initialised
                // before the IoC container is used.
                var setupSingleton = MvxAndroidSetupSingleton.EnsureSingletonAvailable(Android.App.Application.Context);
                setupSingleton.EnsureInitialized();

                context = ApplicationContext;

                if (context.Resources == null)
                {
                    return;
                }

                Int32 currentCount = 0; // default value is zero
                if (remoteMessage.Data != null)
                {
                    // The indexer throws if "args", "badge" or "alert" is missing; the outer catch
                    // handles that.
                    var arguments = remoteMessage.Data["args"];

                    // A missing or non-numeric badge leaves the count at 0, which hides the badge
                    // and skips grouping.
                    Int32.TryParse(remoteMessage.Data["badge"], out currentCount);

                    var sharedContext = Mvx.IoCProvider.Resolve<ISharedContext>();
                    sharedContext.NotificationCount = currentCount;
                    sharedContext.UnListedNotificationCount = currentCount;

                    // The payload is handed over directly only while the app is in the foreground;
                    // otherwise it travels in the notification's intent.
                    if ((Application as MainApplication).IsInForeground)
                    {
                        SharedContextStatic.SerializedNotification = arguments;
                    }

                    PresentNotificationInPanel(remoteMessage.Data["alert"], arguments, currentCount);

                    _badgeService ??= new BadgeService(context);
                    _badgeService.BadgeIntent(currentCount);
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandler.HandleError(ex, false);
            }
        }

        // "Title: body" splits at the first colon; for "Truck 7: arrived", the title is "Truck 7"
        // and the body "arrived", skipping the colon and the spaces after it.
        void PresentNotificationInPanel(string fullmessage, string arguments, Int32 badgeCount)
        {

            string title;
            string messageContent;

            int colonIndex = fullmessage.IndexOf(':');
            // A colon at index 0 or no colon means the app name is used as the title and the whole
            // text is the body.
            if (colonIndex > 0)
            {
                title = fullmessage.Substring(0, colonIndex);
                // A colon at the end leaves an empty body.
                messageContent = fullmessage.Substring(colonIndex + 1).TrimStart();
            }
            else
            {
                title = LanguageResolver.AppName;
                messageContent = fullmessage;
            }
            Intent intent = this.ApplicationContext.PackageManager.GetLaunchIntentForPackage("com.example.fleet.manager").SetFlags(ActivityFlags.NoHistory);
            intent.PutExtra("notification", arguments);
            intent.AddFlags(ActivityFlags.ClearTop);
            // Request code 0 with CancelCurrent replaces the previous pending intent, so only the
            // newest payload is delivered on tap.
            PendingIntent pendingIntent = PendingIntent.GetActivity(ApplicationContext, 0, intent, PendingIntentFlags.CancelCurrent);

            // The summary counts the other notifications: for a badge of 5 it is formatted with 4.
            var multipleNotifications = string.Format(LanguageResolver.NotificationEventNumber, (badgeCount - 1).ToString());

            var bigText = new NotificationCompat.BigTextStyle();
            bigText.BigText(messageContent);

            var notificationManager = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);

            NotificationCompat.Builder builder;

            // Channels exist only from Android O; creating an existing channel again has no
            // effect.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                NotificationChannel mChannel = new NotificationChannel(CHANNEL_ID, CHANNEL_NAME, NotificationImportance.High);
                notificationManager.CreateNotificationChannel(mChannel);
            }
            builder = new NotificationCompat.Builder(Android.App.Application.Context, CHANNEL_ID)
                                    .SetStyle(bigText)
                                    .SetSmallIcon(Resource.Drawable.talsatixAlert)
                                    .SetColor((int)TalsaTix.Fleet.Utilities.Colors.TalsaTixGreen)
                                    .SetContentTitle(title)
                                    .SetAutoCancel(true)
                                    .SetContentIntent(pendingIntent);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                builder.SetVisibility((int)Android.App.NotificationVisibility.Public);
                // add group to the notification
                if (badgeCount > 1)
                {
                    bigText.SetSummaryText(multipleNotifications);
                    builder.SetGroup(GROUP_KEY);
                    builder.SetGroupSummary(true);
                }
            }
            // A fixed id of 999 means each message replaces the one shown before, rather than
            // stacking.
            notificationManager.Notify(999, builder.Build());

        }
    }
}
