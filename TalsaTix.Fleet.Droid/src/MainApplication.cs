using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Core;
using TalsaTix.Fleet.Core.Helpers.Interfaces;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// The app's Application: runs the MvvmCross Setup when the process starts and tracks whether
    /// any of the app's activities is visible.
    /// </summary>
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        private int _startedActivities;

        public MainApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// True while at least one activity is started, i.e. the user sees the app.
        /// </summary>
        public bool IsInForeground => _startedActivities > 0;

        public override void OnCreate()
        {
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);
            this.RegisterSetupType<Setup>(GetType().Assembly);
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(this).EnsureInitialized();
            // The app icon's badge shows the same unread count as the notifications tab.
            var sharedContext = Mvx.IoCProvider.Resolve<ISharedContext>();
            var badgeService = new BadgeService(this);
            sharedContext.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(ISharedContext.NotificationCount))
                    badgeService.BadgeIntent(sharedContext.NotificationCount);
            };
        }

        public void OnActivityStarted(Activity activity) => _startedActivities++;

        public void OnActivityStopped(Activity activity) => _startedActivities--;

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }
    }
}
