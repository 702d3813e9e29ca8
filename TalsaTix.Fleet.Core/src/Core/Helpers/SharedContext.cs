/*
 * Holds the app-wide state in one observable object: the signed-in account, the subscription,
 * trial and permission values read from it, and badge counts and display modes set by the screens.
 * Bindings follow changes through INotifyPropertyChanged. The two helpers format a badge count and
 * build a view tag for header buttons.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Helpers.Interfaces;
using TalsaTix.Fleet.Core.ViewModels.Common;
using Permission = TalsaTix.Mobile.Core.WebApi.Shared.Constants.Permission;
using static TalsaTix.Mobile.Core.WebApi.Shared.Enums.CoreEnums;

namespace TalsaTix.Fleet.Core.Helpers.Interfaces
{
    /// <summary>State every screen shares: the signed-in account, its subscription, badge counts and display modes.</summary>
    public interface ISharedContext : INotifyPropertyChanged
    {
        AccountDto Account { get; set; }
        SubscriptionState SubscriptionState { get; }
        int TrialDaysLeft { get; }
        /// <summary>False once the trial or subscription has expired or the account is read-only: the app then refuses changes.</summary>
        bool CanWrite { get; }
        bool IsLight { get; }
        bool HasPermission(Permission permission);
        int NotificationCount { get; set; }
        int UnListedNotificationCount { get; set; }
        bool IsShowingDrivers { get; set; }
        int CurrentDashboardPageIndex { get; set; }
        byte[] ProfileImageData { get; set; }
        bool IsDeleteMode { get; set; }
        /// <summary>A push message's payload waiting to be shown: the first tab opened is then Notifications.</summary>
        string PendingNotification { get; set; }
    }
}

namespace TalsaTix.Fleet.Core.Helpers
{
    public class SharedContext : MvxNotifyPropertyChanged, ISharedContext
    {
        AccountDto _account;
        int _notificationCount, _unlisted, _dashboardPage;
        bool _showingDrivers, _deleteMode;
        string _pendingNotification;
        byte[] _profileImage;

        public AccountDto Account
        {
            get => _account;
            set
            {
                // The account also seeds the profile image and unread count;
                // RaiseAllPropertiesChanged then notifies the computed properties, which have no
                // setters of their own. A null account leaves no image and a count of 0.
                _account = value;
                ProfileImageData = value?.ProfileImage;
                NotificationCount = value?.UnreadNotifications ?? 0;
                RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// With no account the state reads as TrialExpired, so CanWrite is false while signed out.
        /// </summary>
        public SubscriptionState SubscriptionState => _account?.SubscriptionState ?? SubscriptionState.TrialExpired;
        public int TrialDaysLeft => _account?.TrialDaysLeft ?? 0;
        /// <summary>
        /// Only Licensed, InTrial and WarningPeriod allow changes; every other state blocks them.
        /// </summary>
        public bool CanWrite => SubscriptionState == SubscriptionState.Licensed || SubscriptionState == SubscriptionState.InTrial || SubscriptionState == SubscriptionState.WarningPeriod;
        public bool IsLight => _account?.IsLight ?? false;
        /// <summary>
        /// Looks for the permission's Id in the account's list; a missing account or list counts as
        /// not granted.
        /// </summary>
        public bool HasPermission(Permission permission) => _account?.Permissions?.Contains(permission.Id) == true;
        public int NotificationCount { get => _notificationCount; set => SetProperty(ref _notificationCount, value); }
        public int UnListedNotificationCount { get => _unlisted; set => SetProperty(ref _unlisted, value); }
        public bool IsShowingDrivers { get => _showingDrivers; set => SetProperty(ref _showingDrivers, value); }
        public int CurrentDashboardPageIndex { get => _dashboardPage; set => SetProperty(ref _dashboardPage, value); }
        public byte[] ProfileImageData { get => _profileImage; set => SetProperty(ref _profileImage, value); }
        public bool IsDeleteMode { get => _deleteMode; set => SetProperty(ref _deleteMode, value); }
        public string PendingNotification { get => _pendingNotification; set => SetProperty(ref _pendingNotification, value); }
    }

    public static class NotificationBadgeHelper
    {
        /// <summary>
        /// Caps the badge text: 100 shows as "99+" and 99 as "99".
        /// </summary>
        public static string NotificationBadgeCountHelper(int count) => count > 99 ? "99+" : count.ToString();
    }

    public static class HeaderButtonExtensions
    {
        /// <summary>The view tag that finds a header button's view again: its side and place.</summary>
        public static string ToTag(this HeaderButtonViewModel button) => $"{button.Position}{button.Ordinal}";
    }
}
