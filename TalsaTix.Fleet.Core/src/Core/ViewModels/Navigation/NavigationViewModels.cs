/*
 * Starts the app's tabbed navigation and builds its overflow menu. NavigationContainerViewModel
 * opens NavigationViewModel the first time it appears. NavigationViewModel exposes the tab router,
 * the user's permissions and profile text, and a menu whose entries each navigate to the screen
 * type they hold. PermissionSet answers each permission by id from the shared context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using TalsaTix.Fleet.Core.Extensions;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Core.Managers;
using TalsaTix.Fleet.Core.Routers;
using TalsaTix.Fleet.Core.ViewModels.Auth;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Assets;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Fuel;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Transactions;
using TalsaTix.Fleet.Core.ViewModels.Maps;
using TalsaTix.Fleet.Core.ViewModels.Menu;
using TalsaTix.Fleet.Core.ViewModels.NotificationRules;
using TalsaTix.Fleet.Core.ViewModels.RegionalSettings;
using TalsaTix.Fleet.Core.ViewModels.Selections;
using TalsaTix.Fleet.Language;

namespace TalsaTix.Fleet.Core.ViewModels.Navigation
{
    /// <summary>The main container (activity): opens the tabbed navigation when it first appears.</summary>
    public class NavigationContainerViewModel : BaseViewModel
    {
        /// <summary>
        /// ViewAppeared runs every time the container shows again, so this flag keeps the tab
        /// navigation from being opened twice.
        /// </summary>
        bool _started;
        IMvxCommand _navigateForMap;

        /// <summary>
        /// Opens the fleet map, not one focused on a favourite or a trip.
        /// </summary>
        public IMvxCommand NavigateForMapCommand => _navigateForMap ??= new MvxAsyncCommand(() => NavigationService.Navigate<MapViewModel, MapObject>(new MapObject(TalsaTix.Fleet.Common.MapContentType.Favourite)));

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            if (_started)
                return;
            _started = true;
            // Not awaited, so ViewAppeared returns before the navigation completes.
            NavigationService.Navigate<NavigationViewModel>().FireAndForget();
        }
    }

    /// <summary>The tab bar with its overflow menu, the signed-in user and the organisation.</summary>
    public class NavigationViewModel : BaseViewModel
    {
        IMvxCommand _navigateToSettings;
        bool _overflowMenuRefreshed;

        public NavigationViewModel() { TabsRouter = new TabsRouter(NavigationService, SharedContext); }

        public TabsRouter TabsRouter { get; }
        /// <summary>
        /// A new PermissionSet on each read. It queries the shared context when it is indexed.
        /// </summary>
        public Helpers.PermissionSet Permissions => new Helpers.PermissionSet(SharedContext);
        /// <summary>
        /// Rebuilt on each read, so the name and organisation follow the current account and the
        /// stored user name.
        /// </summary>
        Models.Users.UserProfile Profile => new Models.Users.UserProfile(SharedContext.Account, Settings.UserName);
        public string ProfileUsername => Profile.DisplayName;
        public string SelectedOrgName => Profile.OrganisationName;
        public List<OverflowMenuItemViewModel> OverflowMenuItems { get; private set; } = new List<OverflowMenuItemViewModel>();
        public bool OverflowMenuRefreshed { get => _overflowMenuRefreshed; set => SetProperty(ref _overflowMenuRefreshed, value); }
        public IMvxCommand NavigateToSettingsCommand => _navigateToSettings ??= new MvxAsyncCommand(() => NavigationService.Navigate<RegionalAndProfileSettingsViewModel>());

        /// <summary>
        /// Replaces the whole menu and then sets the flag. After the flag is already true, a later
        /// call raises no change unless something has reset it.
        /// </summary>
        public void SetupOverflowMenu()
        {
            // A local helper that passes the navigation service to every entry and its
            // sub-entries.
            OverflowMenuItemViewModel Item(string title, string icon, Type target, params OverflowMenuItemViewModel[] sub) => new OverflowMenuItemViewModel(NavigationService, title, icon, target, sub);
            OverflowMenuItems = new List<OverflowMenuItemViewModel>
            {
                Item(Resources.Selections, "ic_menu_selections", typeof(SelectionsViewModel)),
                Item(Resources.NotificationRules, "ic_menu_rules", typeof(NotificationRulesViewModel)),
                Item(Resources.MenuAssets, "ic_menu_assets", null,
                    Item(Resources.CreateAssetTitle, "ic_menu_add_asset", typeof(CreateAssetViewModel)),
                    Item(Resources.FuelPurchaseTitle, "ic_menu_fuel", typeof(FuelPurchaseViewModel)),
                    Item(Resources.CostsTitle, "ic_menu_costs", typeof(CostsViewModel))),
                Item(Resources.RegionalSettingsTitle, "ic_menu_settings", typeof(RegionalAndProfileSettingsViewModel)),
                Item(Resources.TermsTitle, "ic_menu_terms", typeof(TermsViewModel)),
                Item(Resources.Logout, "ic_menu_logout", null)
            };
            OverflowMenuRefreshed = true;
        }

        public async void LogoutFromMenu()
        {
            // Logs out only after the user confirms.
            if (await Modals.Root.RootModals.ConfirmLogoutAsync(UserInteraction))
                await Get<IAuthenticationManager>().LogoutAsync();
        }
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Menu
{
    /// <summary>An overflow menu entry: opens its screen, or (without one) holds sub entries.</summary>
    public class OverflowMenuItemViewModel
    {
        public OverflowMenuItemViewModel(MvvmCross.Navigation.IMvxNavigationService navigation, string title, string iconName, Type navigateTo, IEnumerable<OverflowMenuItemViewModel> subMenuItems)
        {
            Title = title;
            IconName = iconName;
            NavigateTo = navigateTo;
            // A null list of sub-entries becomes an empty list, so callers can enumerate
            // SubMenuItems without a null check.
            SubMenuItems = subMenuItems?.ToList() ?? new List<OverflowMenuItemViewModel>();
            // Entries without a target, such as the Assets group or Logout, complete without
            // navigating.
            ItemSelectedCommand = new MvxAsyncCommand(() => NavigateTo == null ? Task.CompletedTask : navigation.Navigate(NavigateTo));
        }

        public string Title { get; }
        public string IconName { get; }
        public Type NavigateTo { get; }
        public List<OverflowMenuItemViewModel> SubMenuItems { get; }
        public IMvxCommand ItemSelectedCommand { get; }
    }
}

namespace TalsaTix.Fleet.Core.Helpers
{
    /// <summary>The signed-in user's permissions by id: true where the server granted it.</summary>
    public class PermissionSet
    {
        readonly Interfaces.ISharedContext _context;
        public PermissionSet(Interfaces.ISharedContext context) { _context = context; }
        /// <summary>
        /// Wraps the id in a Permission and asks the shared context whether the user holds it.
        /// </summary>
        public bool this[string id] => _context.HasPermission(new Mobile.Core.WebApi.Shared.Constants.Permission(id));
    }
}
