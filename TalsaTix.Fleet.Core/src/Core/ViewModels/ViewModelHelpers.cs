/*
 * Small helpers that view models share: banner text for the subscription state, address and
 * day-header strings, stock confirmation dialogs, user-name cleanup, and a lookup between linked
 * favourites. BadgeObserver keeps a handler on the shared context's PropertyChanged event and
 * clears the launcher badge when the notification count drops to zero. PositionRefresher owns a
 * single timer between Start and Stop and calls the supplied refresh on each tick without awaiting
 * it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using TalsaTix.Fleet.Core.Data;
using TalsaTix.Fleet.Core.Helpers.Interfaces;
using TalsaTix.Fleet.Core.ViewModels.Asset.Maps;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities.Platform.Application;
using TalsaTix.Fleet.Utilities.Platform.UserInteraction;
using TMapViews.Models;
using static TalsaTix.Mobile.Core.WebApi.Shared.Enums.CoreEnums;

namespace TalsaTix.Fleet.Core.ViewModels.Account
{
    /// <summary>The banner telling the user where the account's trial or subscription stands.</summary>
    public static class SubscriptionBanner
    {
        /// <summary>
        /// Only the trial and warning states put trialDaysLeft into their format string. Any state
        /// not listed gives null.
        /// </summary>
        public static string TopText(SubscriptionState state, int trialDaysLeft) => state switch
        {
            SubscriptionState.InTrial => string.Format(Resources.SubscriptionInTrial, trialDaysLeft),
            SubscriptionState.WarningPeriod => string.Format(Resources.SubscriptionWarningPeriod, trialDaysLeft),
            SubscriptionState.TrialExpired => Resources.SubscriptionTrialExpired,
            SubscriptionState.Expired => Resources.SubscriptionExpired,
            SubscriptionState.ReadOnly => Resources.SubscriptionReadOnly,
            SubscriptionState.Unlicensed => Resources.SubscriptionUnlicensed,
            _ => null
        };
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Addresses
{
    /// <summary>
    /// A null, empty or whitespace address falls back to the location's ToString. When the location
    /// is also null, the result is Resources.NoAddress.
    /// </summary>
    public static class AddressText
    {
        /// <summary>The address, or the coordinates where none is known.</summary>
        public static string Of(string address, I2DLocation location) => string.IsNullOrWhiteSpace(address) ? location?.ToString() ?? Resources.NoAddress : address;
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Content
{
    public static class DayHeader
    {
        public static string Text(DateTimeOffset time)
        {
            // The time is converted to local time before its date is taken, so a UTC timestamp
            // just after midnight falls on the user's own calendar day.
            var day = time.ToLocalTime().Date;
            // Days before yesterday use the current culture's day and month names, for example
            // "Mon, 03 March 2025".
            return day == DateTime.Today ? Resources.Today : day == DateTime.Today.AddDays(-1) ? Resources.Yesterday : day.ToString("ddd, dd MMMM yyyy");
        }
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Modals
{
    public static class ConfirmModals
    {
        /// <summary>
        /// Arguments follow ConfirmAsync(message, title, ok, cancel), so DiscardChanges is the
        /// message and UnsavedChanges is the title.
        /// </summary>
        public static Task<bool> DiscardChangesAsync(IUserInteraction ui) => ui.ConfirmAsync(Resources.DiscardChanges, Resources.UnsavedChanges, Resources.Yes, Resources.No);
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Modals.Root
{
    public static class RootModals
    {
        public static Task<bool> ConfirmLogoutAsync(IUserInteraction ui) => ui.ConfirmAsync(Resources.LogoutConfirm, Resources.Logout, Resources.Yes, Resources.No);
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Observations
{
    /// <summary>Clears the launcher badge when no unread notification is left.</summary>
    public class BadgeObserver
    {
        /// <summary>
        /// The lambda captures the context, so the subscription lasts as long as the context raises
        /// events.
        /// </summary>
        public BadgeObserver(ISharedContext context)
        {
            context.PropertyChanged += (s, e) =>
            {
                // The app configuration is resolved on each qualifying change, not in the
                // constructor. If it is not registered, the badge reset is simply skipped.
                if (e.PropertyName == nameof(ISharedContext.NotificationCount) && context.NotificationCount == 0
                    && Mvx.IoCProvider.TryResolve<IApplicationConfiguration>(out var app))
                    app.ResetApplicationBadge();
            };
        }
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.SignUp
{
    public static class UserNameFormat
    {
        /// <summary>User names are sent trimmed; e-mail style names in lower case.</summary>
        public static string Normalize(string userName) => userName?.Contains('@') == true ? userName.Trim().ToLowerInvariant() : userName?.Trim();
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Tracking
{
    /// <summary>Runs a refresh every period while started (the map's position updates while it is shown).</summary>
    public class PositionRefresher
    {
        readonly Func<Task> _refresh;
        /// <summary>
        /// This is non-null only between Start and Stop.
        /// </summary>
        Timer _timer;

        public PositionRefresher(Func<Task> refresh) { _refresh = refresh; }

        /// <summary>
        /// A second Start while running is ignored, even with a new period. The first tick comes
        /// one period after Start. Ticks run on the thread pool and the refresh task is not
        /// awaited, so a refresh slower than the period can overlap the next one.
        /// </summary>
        public void Start(TimeSpan period) => _timer ??= new Timer(_ => Extensions.TaskExtensions.FireAndForget(_refresh()), null, period, period);

        public void Stop()
        {
            _timer?.Dispose();
            // Resetting the field to null lets a later Start create a new timer.
            _timer = null;
        }
    }
}

namespace TalsaTix.Fleet.Core.Data.Companies
{
    public class Organisation : SelectableItem
    {
    }
}

namespace TalsaTix.Fleet.Core.Data.Drivers
{
    /// <summary>Finds a favourite's associated one: an asset's driver or a driver's asset.</summary>
    public static class AssociationLookup
    {
        /// <summary>
        /// This returns null when the favourite has no AssociatedId. Otherwise it searches the list
        /// of the opposite kind, so a driver favourite is looked up among non-driver entries. It
        /// also returns null when no entry's Id matches.
        /// </summary>
        public static async Task<FavouriteEntity> FindAsync(IFavouritesStore store, FavouriteEntity favourite) =>
            favourite.AssociatedId is long id ? (await store.GetAsync(!favourite.IsDriver)).FirstOrDefault(o => o.Id == id) : null;
    }
}

namespace TalsaTix.Fleet.Core.Data.Locations
{
    /// <summary>A place a notification rule can watch.</summary>
    public class LocationItem : SelectableItem
    {
        public Coordinate Coordinate { get; set; }
    }
}
