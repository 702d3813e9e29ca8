/*
 * Wires the app together and decides its first screen. Initialize registers the services in the
 * MvvmCross container and hands start-up to AppStart. AppStart checks a stored sign-in against the
 * server, then opens either the main container or the sign-in screen. AuthenticationManager keeps
 * the token in IUserSettings and the account in ISharedContext in step through sign-in, refresh
 * and sign-out. The two messages carry user changes and push payloads between view models over the
 * messenger.
 */
using System;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Core.Data;
using TalsaTix.Fleet.Core.Helpers;
using TalsaTix.Fleet.Core.Helpers.Interfaces;
using TalsaTix.Fleet.Core.Managers;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.ViewModels.Auth;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Data.Settings;

namespace TalsaTix.Fleet.Core
{
    /// <summary>The core application: registers the settings, shared state, fleet server services and the app start.</summary>
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            var ioc = Mvx.IoCProvider;
            // Lazy singletons are built on first resolve, so a service's dependencies only have to
            // be registered by then, not before this line.
            ioc.LazyConstructAndRegisterSingleton<IUserSettings, UserSettings>();
            ioc.LazyConstructAndRegisterSingleton<ISharedContext, SharedContext>();
            ioc.LazyConstructAndRegisterSingleton<IApiClient, ApiClient>();
            // FleetService is one lazy singleton, and each interface below gets a factory that
            // resolves that same instance, so all eight service interfaces share one object and
            // its state.
            ioc.LazyConstructAndRegisterSingleton<FleetService, FleetService>();
            ioc.RegisterType<IAuthService>(() => ioc.Resolve<FleetService>());
            ioc.RegisterType<IAssetService>(() => ioc.Resolve<FleetService>());
            ioc.RegisterType<ITripService>(() => ioc.Resolve<FleetService>());
            ioc.RegisterType<ITransactionService>(() => ioc.Resolve<FleetService>());
            ioc.RegisterType<IDashboardService>(() => ioc.Resolve<FleetService>());
            ioc.RegisterType<INotificationService>(() => ioc.Resolve<FleetService>());
            ioc.RegisterType<INotificationRuleService>(() => ioc.Resolve<FleetService>());
            ioc.RegisterType<ISettingsService>(() => ioc.Resolve<FleetService>());
            ioc.LazyConstructAndRegisterSingleton<IFavouritesStore, FavouritesStore>();
            ioc.LazyConstructAndRegisterSingleton<IAuthenticationManager, AuthenticationManager>();
            ioc.LazyConstructAndRegisterSingleton<ViewModels.Observations.BadgeObserver, ViewModels.Observations.BadgeObserver>();
            // A messenger registered earlier is kept; one is added only when none can be resolved.
            if (!ioc.CanResolve<IMvxMessenger>())
                ioc.LazyConstructAndRegisterSingleton<IMvxMessenger, MvxMessengerHub>();
            RegisterCustomAppStart<AppStart>();
        }
    }

    /// <summary>Signed in (a stored token the server still accepts): the main container; otherwise the sign-in screen.</summary>
    public class AppStart : MvxAppStart
    {
        public AppStart(IMvxApplication application, IMvxNavigationService navigationService) : base(application, navigationService) { }

        protected override async Task NavigateToFirstViewModel(object hint = null)
        {
            var settings = Mvx.IoCProvider.Resolve<IUserSettings>();
            // Resolved only so that the observer is constructed before the first screen opens; the
            // instance itself is not used here.
            Mvx.IoCProvider.Resolve<ViewModels.Observations.BadgeObserver>();
            if (settings.IsLoggedIn)
            {
                try
                {
                    // This call both confirms that the stored token is still accepted and loads
                    // the account into the shared context; only when it succeeds is the main
                    // container shown.
                    await Mvx.IoCProvider.Resolve<IAuthenticationManager>().RefreshAccountAsync();
                    await NavigationService.Navigate<NavigationContainerViewModel>();
                    return;
                }
                catch (Exception e)
                {
                    Utilities.ErrorHandler.HandleError(e, false);
                    // Only a 401 drops the token, so the next start goes straight to sign-in; any
                    // other failure, such as a network error, keeps it and the next start tries
                    // again.
                    if (e is ApiException api && api.IsUnauthorized)
                        settings.AccessToken = null;
                }
            }
            // Reached when no one is signed in or the account refresh failed.
            await NavigationService.Navigate<LoginViewModel>();
        }
    }
}

namespace TalsaTix.Fleet.Core.Managers
{
    /// <summary>
    /// Sign-in state, kept in IUserSettings (token, user name) and ISharedContext (account) by the
    /// implementation below.
    /// </summary>
    public interface IAuthenticationManager
    {
        Task LoginAsync(string userName, string password);
        Task StoreDeviceToken();
        Task RefreshAccountAsync();
        Task LogoutAsync();
    }

    public class AuthenticationManager : IAuthenticationManager
    {
        readonly IUserSettings _settings;
        readonly IAuthService _auth;
        readonly ISharedContext _context;

        public AuthenticationManager(IUserSettings settings, IAuthService auth, ISharedContext context)
        {
            _settings = settings;
            _auth = auth;
            _context = context;
        }

        public async Task LoginAsync(string userName, string password)
        {
            // A rejected sign-in throws here, before anything is stored.
            var result = await _auth.LoginAsync(userName, password);
            // The device is registered with the new token; the sign-in is kept only once that succeeded too.
            _settings.AccessToken = result.Token;
            try
            {
                // StoreDeviceToken checks IsLoggedIn, so the token has to be stored before this
                // call; if registration throws, the token is removed and the error passed on,
                // which leaves the user signed out.
                await StoreDeviceToken();
            }
            catch
            {
                _settings.AccessToken = null;
                throw;
            }
            // The user name and account are set only after both server calls succeeded.
            _settings.UserName = userName;
            _context.Account = result.Account;
        }

        public async Task StoreDeviceToken()
        {
            // Without a device token, or when not signed in, nothing is sent and the call simply
            // completes.
            if (_settings.IsLoggedIn && !string.IsNullOrEmpty(_settings.DeviceToken))
                await _auth.RegisterDeviceAsync(_settings.DeviceToken);
        }

        /// <summary>
        /// Assigning Account makes SharedContext reset the profile image and unread count and
        /// notify every derived property.
        /// </summary>
        public async Task RefreshAccountAsync() => _context.Account = await _auth.GetAccountAsync();

        public async Task LogoutAsync()
        {
            Constants.Analytics.AnalyticsEvents.Track(Constants.Analytics.AnalyticsEvents.Logout);
            // Settings are cleared before navigating, so the sign-in screen finds no stored token;
            // the cached asset and driver lists are emptied so they are fetched afresh for the
            // next account.
            _settings.Clear();
            _context.Account = null;
            Mvx.IoCProvider.Resolve<IFavouritesStore>().Clear();
            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<LoginViewModel>();
        }
    }
}

namespace TalsaTix.Fleet.Core.Messenger
{
    /// <summary>Something the user changed that other screens show: they reload on it.</summary>
    public class DataChangedMessage : MvxMessage
    {
        public DataChangedMessage(object sender, string area) : base(sender) { Area = area; }
        public string Area { get; }
        /// <summary>
        /// Each area's value equals its own name, so Trips is "Trips"; subscribers compare Area
        /// with these constants, as WidgetViewModel does with Dashboard.
        /// </summary>
        public const string Trips = nameof(Trips), Transactions = nameof(Transactions), Assets = nameof(Assets), Rules = nameof(Rules), Settings = nameof(Settings), Selections = nameof(Selections), Dashboard = nameof(Dashboard), DashboardRange = nameof(DashboardRange);
    }

    public class NotificationReceivedMessage : MvxMessage
    {
        /// <summary>
        /// The push payload travels as a serialized string; nothing here parses it.
        /// </summary>
        public NotificationReceivedMessage(object sender, string serializedNotification) : base(sender) { SerializedNotification = serializedNotification; }
        public string SerializedNotification { get; }
    }
}
