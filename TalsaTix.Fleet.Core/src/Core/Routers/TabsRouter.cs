/*
 * Tracks the bottom tabs. SelectAsync records the active and previous tab for the views and, when
 * asked, navigates to the screen behind the tab. The first tab is Notifications when a push
 * message is pending and the Map otherwise. Opening Notifications clears the pending message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Core.Helpers.Interfaces;
using TalsaTix.Fleet.Core.ViewModels.Dashboard;
using TalsaTix.Fleet.Core.ViewModels.Favourites;
using TalsaTix.Fleet.Core.ViewModels.Notifications;

namespace TalsaTix.Fleet.Core.Routers
{
    /// <summary>The main tabs. The assets list and the map share the Map tab; the dashboard has the Help tab's place.</summary>
    public enum TabRoute
    {
        None, Map, Notifications, Help, Tutorial, Menu,
        /// <summary>
        /// Aliases share the value of the tab they name, so Assets and DrawMap select the Map tab
        /// and Dashboard is the same value as Help.
        /// </summary>
        Assets = Map, DrawMap = Map, Dashboard = Help
    }

    /// <summary>Which tab is active, which was before, and the navigation each tab opens.</summary>
    public class TabsRouter : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Menu has a position but no screen here, so selecting it changes the active tab without
        /// navigating.
        /// </summary>
        static readonly Dictionary<TabRoute, Type> Screens = new Dictionary<TabRoute, Type>
        {
            [TabRoute.Map] = typeof(FleetOverviewViewModel),
            [TabRoute.Notifications] = typeof(NotificationsViewModel),
            [TabRoute.Dashboard] = typeof(DashboardViewModel)
        };

        readonly IMvxNavigationService _navigation;
        readonly ISharedContext _context;
        /// <summary>
        /// Both start as the default pair, whose key is None and position 0.
        /// </summary>
        KeyValuePair<TabRoute, int> _activeTab, _previousTab;

        public TabsRouter(IMvxNavigationService navigation, ISharedContext context)
        {
            _navigation = navigation;
            _context = context;
            NavigateForFirstTabCommand = new MvxAsyncCommand(() => SelectAsync(_context.PendingNotification != null ? TabRoute.Notifications : TabRoute.Map, true));
            SelectTabCommand = new MvxAsyncCommand<TabRoute>(route => SelectAsync(route, false));
            SelectTabWithNavigationCommand = new MvxAsyncCommand<TabRoute>(route => SelectAsync(route, true));
        }

        /// <summary>The tabs in their order: route to position.</summary>
        public Dictionary<TabRoute, int> TabRoutes { get; } = new Dictionary<TabRoute, int>
        {
            [TabRoute.Map] = 0, [TabRoute.Notifications] = 1, [TabRoute.Dashboard] = 2, [TabRoute.Menu] = 3
        };

        public KeyValuePair<TabRoute, int> ActiveTab { get => _activeTab; private set => SetProperty(ref _activeTab, value); }
        public KeyValuePair<TabRoute, int> PreviousTab { get => _previousTab; private set => SetProperty(ref _previousTab, value); }
        public IMvxAsyncCommand NavigateForFirstTabCommand { get; }
        public IMvxAsyncCommand<TabRoute> SelectTabCommand { get; }
        public IMvxAsyncCommand<TabRoute> SelectTabWithNavigationCommand { get; }

        async Task SelectAsync(TabRoute route, bool navigate)
        {
            // Routes without a position, None and Tutorial, are ignored.
            if (!TabRoutes.TryGetValue(route, out var position))
                return;
            // Reselecting the active tab leaves PreviousTab unchanged.
            if (route != _activeTab.Key)
            {
                PreviousTab = _activeTab;
                ActiveTab = new KeyValuePair<TabRoute, int>(route, position);
            }
            if (route == TabRoute.Notifications)
                _context.PendingNotification = null;
            // SelectTabCommand passes false and changes only the tab state; the other two commands
            // also navigate.
            if (navigate && Screens.TryGetValue(route, out var screen))
                await _navigation.Navigate(screen);
        }
    }
}
