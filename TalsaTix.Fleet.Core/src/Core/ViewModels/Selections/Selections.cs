/*
 * Builds the selections menu and the filter lists that decide which assets, drivers, sites and
 * event types the app shows, and lets the user switch organisation. Each filter stores its choice
 * as a list of ids in IUserSettings, where an empty list means everything, and publishes a
 * Selections message after a change. IsChosen reads the same lists to test a single asset or
 * driver. Switching organisation goes through the auth service first, then resets the asset,
 * driver and site lists and the favourites store before publishing an Assets message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using TalsaTix.Fleet.Core.Data;
using TalsaTix.Fleet.Core.Messenger;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.ViewModels.Asset.Maps;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Assets;
using TalsaTix.Fleet.Data.Settings;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.WebApi.Shared.Dto.Common;

namespace TalsaTix.Fleet.Core.ViewModels.Selections
{
    /// <summary>The selections menu: the organisation, and which assets, drivers, sites and events the app shows.</summary>
    public class SelectionsViewModel : BaseViewModel
    {
        IMvxCommand _itemSelected;

        public override string PageTitle => Resources.Selections;
        /// <summary>
        /// False when there is no account or when its organisation id is not positive.
        /// </summary>
        public bool OrgSelected => SharedContext.Account?.OrganisationId > 0;
        /// <summary>
        /// Rebuilt on every read so the organisation row shows the current name; each row's Value
        /// is the view model type to open.
        /// </summary>
        public List<SelectableItem> SelectionOptions => new List<SelectableItem>
        {
            new SelectableItem { Name = Resources.Organisation, Description = SharedContext.Account?.OrganisationName, Value = typeof(OrganisationsViewModel) },
            new SelectableItem { Name = Resources.Assets, Value = typeof(AssetsViewModel) },
            new SelectableItem { Name = Resources.Drivers, Value = typeof(DriversViewModel) },
            new SelectableItem { Name = Resources.Sites, Value = typeof(SitesViewModel) },
            new SelectableItem { Name = Resources.Events, Value = typeof(EventsViewModel) }
        };
        /// <summary>
        /// Navigates to the type the tapped row carries, so every row's Value must be a view model
        /// type.
        /// </summary>
        public IMvxCommand ItemSelectedCommand => _itemSelected ??= new MvxAsyncCommand<SelectableItem>(item => NavigationService.Navigate((Type)item.Value));

        /// <summary>Whether the user's selections include this asset or driver (no ids chosen means all).</summary>
        public static bool IsChosen(FavouriteEntity entity)
        {
            var settings = Mvx.IoCProvider.Resolve<IUserSettings>();
            // Drivers and assets are each filtered by their own id list, while the site list
            // applies to both.
            var ids = entity.IsDriver ? settings.SelectedDriverIds : settings.SelectedAssetIds;
            var sites = settings.SelectedSiteIds;
            // An empty list lets everything through, and an entity without a site always passes
            // the site test. For example, with no asset ids and sites [3], an asset at site 5 is
            // excluded but an asset with no site is shown.
            return (ids.Count == 0 || ids.Contains(entity.Id)) && (sites.Count == 0 || entity.SiteId == null || sites.Contains(entity.SiteId.Value));
        }
    }

    /// <summary>A multi-choice filter kept as ids in the user settings (an empty list means everything), with an "All" item on top.</summary>
    public abstract class FilterViewModel<TItem> : SelectionListViewModel<TItem> where TItem : SelectableItem
    {
        /// <summary>
        /// The settings list this filter reads and writes; an empty list means all items.
        /// </summary>
        protected abstract List<long> Chosen { get; set; }
        protected abstract Task<IEnumerable<TItem>> FetchItemsAsync(bool refresh);
        protected abstract TItem CreateAllItem();

        protected override async Task<IEnumerable<TItem>> FetchAsync(bool refresh)
        {
            // Every item starts ticked when nothing is chosen, which matches the empty-means-all
            // rule.
            var items = (await FetchItemsAsync(refresh)).ToList();
            var chosen = Chosen;
            foreach (var item in items)
                item.IsSelected = chosen.Count == 0 || chosen.Contains(item.Id);
            // When PickOne is set, the list is returned without the All row.
            if (PickOne)
                return items;
            var all = CreateAllItem();
            all.Name = Resources.All;
            all.AllOption = true;
            // The All row is ticked only when every item is ticked, which includes the case of no
            // items at all.
            all.IsSelected = items.All(i => i.IsSelected);
            return new[] { all }.Concat(items);
        }

        protected override Task ApplyAsync(IReadOnlyList<TItem> selected)
        {
            // Ticking as many items as the list holds, not counting the All row, stores an empty
            // list, so everything stays chosen. With 5 assets, ticking all 5 stores [] and ticking
            // 3 stores those 3 ids. Ticking none also yields an empty list.
            Chosen = selected.Count == Items.Count(i => !i.AllOption) ? new List<long>() : selected.Select(i => i.Id).ToList();
            Publish(DataChangedMessage.Selections);
            return Task.CompletedTask;
        }
    }

    public class AssetsViewModel : FilterViewModel<AssetViewModel>
    {
        public override string PageTitle => Resources.Assets;
        protected override List<long> Chosen { get => Settings.SelectedAssetIds; set => Settings.SelectedAssetIds = value; }
        /// <summary>
        /// The All row is a plain asset row over an empty entity; FetchAsync sets its name and
        /// flag.
        /// </summary>
        protected override AssetViewModel CreateAllItem() => new AssetViewModel(new FavouriteEntity());
        protected override async Task<IEnumerable<AssetViewModel>> FetchItemsAsync(bool refresh) =>
            (await Get<IFavouritesStore>().GetAsync(false, refresh)).Select(e => new AssetViewModel(e));
    }

    public class DriversViewModel : FilterViewModel<DriverViewModel>
    {
        public override string PageTitle => Resources.Drivers;
        protected override List<long> Chosen { get => Settings.SelectedDriverIds; set => Settings.SelectedDriverIds = value; }
        /// <summary>
        /// IsDriver is set so the All row is built as a driver row.
        /// </summary>
        protected override DriverViewModel CreateAllItem() => new DriverViewModel(new FavouriteEntity { IsDriver = true });
        protected override async Task<IEnumerable<DriverViewModel>> FetchItemsAsync(bool refresh) =>
            (await Get<IFavouritesStore>().GetAsync(true, refresh)).Select(e => new DriverViewModel(e));
    }

    public class SitesViewModel : FilterViewModel<SelectableItem>
    {
        public override string PageTitle => Resources.Sites;
        protected override List<long> Chosen { get => Settings.SelectedSiteIds; set => Settings.SelectedSiteIds = value; }
        protected override SelectableItem CreateAllItem() => new SelectableItem();
        /// <summary>
        /// A null reply gives an empty list, and each site's name is also copied into SiteName.
        /// </summary>
        protected override async Task<IEnumerable<SelectableItem>> FetchItemsAsync(bool refresh) =>
            (await Get<IDashboardService>().GetSitesAsync() ?? new List<IdNameDto>()).Select(s => new SelectableItem { Id = s.Id, Name = s.Name, SiteName = s.Name });
    }

    /// <summary>The event types whose notifications are listed.</summary>
    public class EventsViewModel : FilterViewModel<SelectableItem>
    {
        public override string PageTitle => Resources.Events;
        protected override List<long> Chosen { get => Settings.SelectedEventIds; set => Settings.SelectedEventIds = value; }
        protected override SelectableItem CreateAllItem() => new SelectableItem();
        protected override async Task<IEnumerable<SelectableItem>> FetchItemsAsync(bool refresh) =>
            (await Get<INotificationRuleService>().GetEventTypesAsync() ?? new List<IdNameDto>()).Select(s => new SelectableItem { Id = s.Id, Name = s.Name });
    }

    /// <summary>Switches the organisation the user works in.</summary>
    public class OrganisationsViewModel : SelectionListViewModel<Data.Companies.Organisation>
    {
        protected override bool SingleChoice => true;
        public override string PageTitle => Resources.Organisation;
        public IMvxCommand SelectAndBackCommand => SelectCommand;

        /// <summary>
        /// The current organisation is ticked by comparing ids with the account; with no account,
        /// nothing is ticked.
        /// </summary>
        protected override async Task<IEnumerable<Data.Companies.Organisation>> FetchAsync(bool refresh) =>
            (await Get<IAuthService>().GetOrganisationsAsync() ?? new List<IdNameDto>())
                .Select(o => new Data.Companies.Organisation { Id = o.Id, Name = o.Name, IsSelected = o.Id == SharedContext.Account?.OrganisationId });

        protected override Task ApplyAsync(IReadOnlyList<Data.Companies.Organisation> selected) => RunAsync(async () =>
        {
            // The server switch happens first. If it throws, none of the lines below run and the
            // local organisation stays as it was.
            SharedContext.Account = await Get<IAuthService>().SelectOrganisationAsync(selected[0].Id);
            Settings.OrganisationId = selected[0].Id;
            // The asset, driver and site ids from the old organisation are reset to empty, which
            // means everything in the new one.
            Settings.SelectedAssetIds = Settings.SelectedDriverIds = Settings.SelectedSiteIds = new List<long>();
            Get<IFavouritesStore>().Clear();
            // Published last, after the account, the settings and the favourites store have all
            // been switched.
            Publish(DataChangedMessage.Assets);
        });
    }
}
