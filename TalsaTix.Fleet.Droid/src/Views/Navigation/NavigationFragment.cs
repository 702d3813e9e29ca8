/*
 * Drives the tab bar of the navigation screen. It builds one tab per route from the view model's
 * tabs router and swaps each tab's icon between an unselected and a selected drawable. It keeps
 * the router's active and previous tabs in step with the TabLayout. Tab events are subscribed in
 * OnResume and removed in OnPause, so taps reach the router only while the fragment is resumed.
 * Activating the menu tab also opens an overflow dialog, tracked by IsMenuExpanded, and
 * deactivating any tab closes it. The extensions turn tab tags back into routes and let child
 * fragments mark a tab active.
 */
using System.Collections.Generic;
using Android.App;
using Google.Android.Material.Tabs;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;
using TalsaTix.Fleet.Core.Routers;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Droid.Classes.Common;
using TalsaTix.Fleet.Droid.Views.Maps;
using TalsaTix.Fleet.Droid.Views.Menu;
using MvvmCross.Commands;
using System;
using TalsaTix.Fleet.Core.ViewModels;
using TalsaTix.Fleet.Droid.Extensions;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.Linq.Expressions;
using TalsaTix.Fleet.Core.Helpers;
using TalsaTix.Fleet.Droid.Views.Customs;
using MvvmCross.Binding.BindingContext;
using AndroidX.Core.Content;
using AndroidX.AppCompat.App;
using Activity = Android.App.Activity;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace TalsaTix.Fleet.Droid.Views.Navigation
{
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, false)]
    public class NavigationFragment : BaseFragment<NavigationViewModel>, INavigationFragment
    {
        /// <summary>
        /// Keyed by route, so every route in the router needs an entry here; otherwise a
        /// KeyNotFoundException is thrown when its tab is created or deselected.
        /// </summary>
        private readonly Dictionary<TabRoute, int> _unselectedMenuIcon = new Dictionary<TabRoute, int>
        {
            { TabRoute.Map, Resource.Drawable.analog_map },
            { TabRoute.Notifications, Resource.Drawable.analog_notifications },
            { TabRoute.Menu, Resource.Drawable.analog_menu },
            { TabRoute.Help, Resource.Drawable.analog_help },
            { TabRoute.Tutorial,  Resource.Drawable.analog_tutorial}
        };

        /// <summary>
        /// Counterparts for the active tab, looked up only when a tab is activated.
        /// </summary>
        private readonly Dictionary<TabRoute, int> _selectedMenuIcon = new Dictionary<TabRoute, int>
        {
            { TabRoute.Map, Resource.Drawable.digital_map },
            { TabRoute.Notifications, Resource.Drawable.digital_notifications },
            { TabRoute.Menu, Resource.Drawable.digital_menu },
            { TabRoute.Help, Resource.Drawable.digital_help },
            { TabRoute.Tutorial,  Resource.Drawable.digital_tutorial}
        };

        protected override int FragmentLayoutId => Resource.Layout.fragment_navigation;

        protected TabLayout TabLayout { get; private set; }

        private LinearLayout _tabStrip;
        private OverflowMenuFragment _overflowMenu;
        /// <summary>
        /// Set by CloseOverFlowMenu; while it is true, a tab selection does not vibrate. Only
        /// OnResume resets it.
        /// </summary>
        private bool _navigatingFromMenu;

        /// <summary>
        /// If this is still true on resume, OnResume closes the menu and returns to the tab that
        /// was active before it.
        /// </summary>
        public bool IsMenuExpanded { get; set; }

        private TextView notificationCountTextView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            TabLayout = view.FindViewById<TabLayout>(Resource.Id.navigationTabs);
            // The strip is the TabLayout's first child. It is disabled while a tap is handled and
            // re-enabled once a tab is selected.
            _tabStrip = TabLayout?.GetChildAt(0) as LinearLayout;

            // CreateTab appends each tab and then reads it back by its position. The router's
            // enumeration order must therefore match the positions: 0 first, then 1, and so on.
            foreach (var tab in ViewModel.TabsRouter.TabRoutes)
            {
                CreateTab(tab.Key, tab.Value);
            }

            ViewModel.SetupOverflowMenu();

            // The badge view exists only if a Notifications route was among the tabs created
            // above.
            if (notificationCountTextView != null)
            {
                BindNotificationBadge();
            }

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // A default key means no tab has been chosen yet, so the first tab is opened.
            // Otherwise the stored active tab is navigated to again.
            if (ViewModel.TabsRouter.ActiveTab.Key == default(TabRoute))
            {
                ViewModel.TabsRouter.NavigateForFirstTabCommand.Execute();
            }
            else
            {
                ViewModel.TabsRouter.SelectTabWithNavigationCommand.Execute(ViewModel.TabsRouter.ActiveTab.Key);
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            if (_navigatingFromMenu)
            {
                _navigatingFromMenu = false;
            }

            // Adding the handlers here and removing them in OnPause keeps one subscription per
            // resumed period.
            SubscribeToTabChange();

            // This flag is only read here, not cleared.
            if (SharedContextStatic.NavigateToNotifications)
                ViewModel.TabsRouter.NavigateForFirstTabCommand.Execute();

            if (IsMenuExpanded)
            {
                ToggleOverFlowMenu(true);
            }
        }

        private void SubscribeToTabChange()
        {
            TabLayout.TabSelected += TabLayoutTabSelected;
            TabLayout.TabReselected += TabLayoutTabReselected;
        }

        public override void OnPause()
        {
            UnsubscribeToTabChange();
            base.OnPause();
        }

        private void UnsubscribeToTabChange()
        {
            TabLayout.TabSelected -= TabLayoutTabSelected;
            TabLayout.TabReselected -= TabLayoutTabReselected;
        }

        /// <summary>
        /// Entry point used by child fragments through SetActiveTab. It records the route in the
        /// router, resets every tab to its unselected icon (which also closes an open menu), then
        /// activates the requested tab. An unknown route throws KeyNotFoundException.
        /// </summary>
        public void SetTabAsActive(TabRoute route)
        {
            var position = ViewModel.TabsRouter.TabRoutes[route];

            ViewModel.TabsRouter.SelectTabCommand.Execute(route);

            foreach (var tabRoute in ViewModel.TabsRouter.TabRoutes)
            {
                SetTabAsInactive(tabRoute.Key, tabRoute.Value);
            }

            SetTabAsActive(route, position);
        }

        private void CreateOverFlowMenu()
        {
            _overflowMenu = new OverflowMenuFragment(ViewModel, this);
            // The dialog is borderless with a translucent theme. Its TabBarHeight is set just
            // before each Show.
            _overflowMenu.SetStyle((int)DialogFragmentStyle.NoFrame, Android.Resource.Style.ThemeTranslucentNoTitleBar);
        }

        /// <summary>
        /// showPrevious matters only while the menu is open: true leaves the menu tab for the
        /// previous tab, and false just dismisses the dialog. When the menu is closed, the dialog
        /// is shown instead.
        /// </summary>
        public void ToggleOverFlowMenu(bool showPrevious)
        {
            // The dialog is rebuilt only if none exists yet or the view model flags a refresh; the
            // flag is then reset.
            if (ViewModel.OverflowMenuRefreshed || _overflowMenu == null)
            {
                CreateOverFlowMenu();
                ViewModel.OverflowMenuRefreshed = false;
            }

            if (IsMenuExpanded)
            {
                if (showPrevious)
                {
                    // Leaving the menu tab already closes the menu, through SetTabAsInactive.
                    SetMenuToPrevious();
                    // Returns before the flip below, because the nested ToggleOverFlowMenu(false)
                    // reached through SetTabAsInactive has already set IsMenuExpanded to false.
                    return;
                }

                // Allowing state loss stops the dismissal from throwing if it happens after the
                // fragment's state has been saved.
                _overflowMenu.DismissAllowingStateLoss();
            }
            else
            {
                _overflowMenu.TabBarHeight = TabLayout.MeasuredHeight;
                _overflowMenu.Show(ChildFragmentManager, "_overflowMenu");
            }

            IsMenuExpanded = !IsMenuExpanded;
        }

        public void CloseOverFlowMenu()
        {
            // Marks the coming tab change as menu-driven so it does not vibrate.
            _navigatingFromMenu = true;
            ToggleOverFlowMenu(true);
        }

        private void SetMenuToPrevious()
        {
            // Read first: selecting the previous tab makes the menu the previous one.
            var previousTab = ViewModel.TabsRouter.PreviousTab;
            // Deactivating while IsMenuExpanded is true dismisses the dialog before the icons
            // change.
            SetTabAsInactive(ViewModel.TabsRouter.ActiveTab.Key, ViewModel.TabsRouter.ActiveTab.Value);
            SetTabAsActive(previousTab.Key, previousTab.Value);
            ViewModel.TabsRouter.SelectTabCommand.Execute(previousTab.Key);
        }

        private void CreateTab(TabRoute tabRoute, int position)
        {
            // The position must equal the number of tabs added before this one, or GetTabAt
            // returns the wrong tab or null.
            TabLayout.AddTab(TabLayout.NewTab());
            var tab = TabLayout.GetTabAt(position);

            // The tag holds the route's numeric value. ToTabRoute parses its string form back, so
            // a tag of 2 yields the route whose value is 2.
            tab.SetTag(new Integer((int)tabRoute));
            tab.SetCustomView(Resource.Layout.tab_layout);
            tab.CustomView.FindViewById<ImageView>(Resource.Id.navigationImageView)
                .SetImageResource(_unselectedMenuIcon[tabRoute]);

            if (tabRoute == TabRoute.Notifications)
                notificationCountTextView = tab.CustomView.FindViewById<TextView>(Resource.Id.notificationCount);
        }

        private void BindNotificationBadge()
        {
            // The badge's visibility follows the shared notification count through the
            // CustomVisibility binding target.
            var set = this.CreateBindingSet<NavigationFragment, NavigationViewModel>();

            set.Bind(notificationCountTextView)
                .For(v => v.CustomVisibility())
                .To(vm => vm.SharedContext.NotificationCount);

            set.Apply();
        }

        private void TabLayoutTabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            // Disabled to block further taps until UpdateTabState re-enables it after selecting
            // the new tab.
            _tabStrip.Enabled = false;

            var route = e.Tab.Tag.ToTabRoute();
            var position = e.Tab.Position;

            // Stops here when the tab was selected in code after the router already held that
            // route, as in the public SetTabAsActive.
            if (route == ViewModel.TabsRouter.ActiveTab.Key) return;

            // Only the first child fragment is checked, and its progress indicator is hidden only
            // if it is a map.
            var fragment = ChildFragmentManager.Fragments[0] as MapFragment;
            if (fragment != null)
            {
                fragment.ProgressIndicator.Visibility = ViewStates.Gone;
            }

            ViewModel.TabsRouter.SelectTabWithNavigationCommand.Execute(route);

            if (!_navigatingFromMenu)
            {
                // Vibrates unless the change came from the menu or the router's previous tab
                // equals the new route.
                if (ViewModel.TabsRouter.PreviousTab.Key != route)
                {
                    ViewModel.UserInteraction.Vibrate();
                }
            }

            // Uses PreviousTab as the router holds it after the navigation command has run.
            SetTabAsInactive(ViewModel.TabsRouter.PreviousTab.Key, ViewModel.TabsRouter.PreviousTab.Value);
            SetTabAsActive(route, position);
        }

        private void TabLayoutTabReselected(object sender, TabLayout.TabReselectedEventArgs e)
        {
            var route = e.Tab.Tag.ToTabRoute();

            // Reselecting the menu tab opens the dialog when it is closed, or closes it and
            // returns to the previous tab when it is open.
            if (route == TabRoute.Menu)
            {
                ToggleOverFlowMenu(true);
            }
        }

        private void SetTabAsActive(TabRoute route, int position)
        {
            UpdateTabState(position, _selectedMenuIcon[route], true);
            // Opening the dialog is a side effect of activating the menu tab, unless it is already
            // open.
            if (route == TabRoute.Menu && !IsMenuExpanded)
            {
                ToggleOverFlowMenu(false);
            }
        }

        private void SetTabAsInactive(TabRoute previousRoute, int position)
        {
            // Any deactivation closes an open menu first, which is how leaving the menu tab
            // dismisses the dialog.
            if (IsMenuExpanded)
            {
                ToggleOverFlowMenu(false);
            }

            // The default route stands for no tab, so no icon is changed.
            if (previousRoute != default(TabRoute))
            {
                UpdateTabState(position, _unselectedMenuIcon[previousRoute], false);
            }
        }

        private void UpdateTabState(int position, int imageResourceId, bool active)
        {
            var tab = TabLayout.GetTabAt(position);
            tab.CustomView.FindViewById<ImageView>(Resource.Id.navigationImageView)?.SetImageResource(imageResourceId);

            if (active)
            {
                // Select fires TabSelected, which returns early when the router already has this
                // route active. The strip is re-enabled only on this active path.
                Activity.RunOnUiThread(() =>
                {
                    tab.Select();
                    TabLayout.SetScrollPosition(position, 0, false);
                    _tabStrip.Enabled = true;
                });
            }
        }

        public void ShowHideTabBar(bool show)
        {
            if (show)
            {
                TabLayout.Visibility = ViewStates.Visible;
            }
            else
            {
                TabLayout.Visibility = ViewStates.Gone;
            }
        }
    }

    public static class TabNavigationExtensions
    {
        public static TabRoute ToTabRoute(this Java.Lang.Object tag)
        {
            // Enum.TryParse accepts the numeric strings stored by CreateTab. Anything it cannot
            // parse throws.
            if (System.Enum.TryParse(tag.ToString(), out TabRoute tabRoute)) return tabRoute;

            throw new ArgumentOutOfRangeException(nameof(tag), "No matching TabRoute enum type found");
        }

        public static void SetActiveTab(this Fragment fragment, TabRoute route)
        {
            // Does nothing when the parent is not a NavigationFragment.
            if (fragment.ParentFragment is NavigationFragment parentFragment)
            {
                parentFragment.SetTabAsActive(route);
            }
        }
    }
}
