/*
 * Reports Android device facts to shared code through IApplicationConfiguration: the platform,
 * phone or tablet class, physical screen diagonal, and the app version string. It also clears the
 * launcher badge and supplies the HTTP handler for outgoing requests. Each method reads the global
 * application context on each call, so the only state kept is the lazily made badge service.
 */
using Android.App;
using Android.Content;
using System;
using System.Net.Http;
using System.Threading;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Core.Services.Handlers;
using TalsaTix.Fleet.Droid.Platform.Application;
using TalsaTix.Fleet.Utilities.Platform.Application;

namespace TalsaTix.Fleet.Droid.Platform.Application
    {
        public class ApplicationConfiguration : IApplicationConfiguration
        {
            private BadgeService _badgeService;

        public PlatformType GetPlatformType()
            {
                return PlatformType.Android;
            }

            public DeviceType GetDeviceType()
            {
                // Masking with SizeMask leaves only the screen size bucket, so Small, Normal or
                // Undefined count as a phone and Large or XLarge as a tablet.
                var screenSize = Android.App.Application.Context.Resources.Configuration.ScreenLayout & Android.Content.Res.ScreenLayout.SizeMask;
                return screenSize < Android.Content.Res.ScreenLayout.SizeLarge
                    ? DeviceType.Phone
                    : DeviceType.Tablet;
            }

            public double GetDeviceScreenSize()
            {
                var displayMetrics = Android.App.Application.Context.Resources.DisplayMetrics;
                var widthInches = displayMetrics.WidthPixels / displayMetrics.Xdpi;
                var heightInches = displayMetrics.HeightPixels / displayMetrics.Ydpi;

                // Pythagoras on the physical width and height gives the diagonal in inches, e.g.
                // 1080 px / 420 dpi ≈ 2.57 and 1920 px / 420 dpi ≈ 4.57, giving about 5.24.
                return Math.Sqrt(Math.Pow(widthInches, 2) + Math.Pow(heightInches, 2));
            }

            public void ResetApplicationBadge()
            {
                // The badge work is posted to the application's synchronization context rather
                // than run on the caller's thread, and the service is built there on first use.
                Android.App.Application.SynchronizationContext.Post(_ =>
                {
                    if (_badgeService == null)
                        _badgeService = new BadgeService(Android.App.Application.Context);

                    _badgeService.BadgeIntent(0);
                }, null);
            }

            public string GetShortVersion()
            {
                var context = Android.App.Application.Context;
                // Produces text such as "1.4.2 (57)", the version name followed by the version
                // code in brackets.
                return $"{context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName} ({context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode})";
            }

            public HttpMessageHandler GetNativeHandler()
            {
                // Every request goes through RequestLoggerHandler, which wraps the platform
                // AndroidClientHandler.
                return new RequestLoggerHandler(new Xamarin.Android.Net.AndroidClientHandler());
            }
        }
    }
