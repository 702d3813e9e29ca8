/*
 * Drives the fleet list and the detail screen of one asset or driver. The list loads favourites
 * from the store, keeps only those the user's selections allow, wraps each in a FavouriteViewModel
 * and fetches all their positions at once; a tap opens FavouriteDetailViewModel with that wrapper.
 * The detail screen pages trips from the trip service and adds the asset's costs and fuel
 * purchases on the first page. It rebuilds its day-grouped list from one private row store
 * whenever data arrives or a day is collapsed. Both screens listen for DataChangedMessage: the
 * list reloads at once, while the detail only raises a flag until RefreshTripData is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using TalsaTix.Fleet.Core.Extensions;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Data;
using TalsaTix.Fleet.Core.Messenger;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.ViewModels.Asset.Maps;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Assets;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Fuel;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Transactions;
using TalsaTix.Fleet.Core.ViewModels.Maps;
using TalsaTix.Fleet.Core.ViewModels.Selections;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities.Constants;
using TalsaTix.Fleet.Utilities.Platform.Scanner;

namespace TalsaTix.Fleet.Core.ViewModels.Favourites
{
    /// <summary>The fleet list (Map tab): assets or drivers, searchable, limited to the user's selections, with their positions.</summary>
    public class FleetOverviewViewModel : ListViewModel<FavouriteViewModel>
    {
        /// <summary>
        /// FetchPositions turns true only after a full load with positions, and false while loading
        /// and once the view is destroyed; IsFetchingPositions covers just the position round.
        /// </summary>
        bool _fetchPositions, _isFetchingPositions;
        IMvxCommand _assetsCommand, _driversCommand, _addFavouriteCommand, _scanCommand;
        /// <summary>
        /// MvvmCross messenger subscriptions last only while their token is referenced, so it is
        /// kept for the life of the view model.
        /// </summary>
        readonly MvxSubscriptionToken _changes;

        public FleetOverviewViewModel()
        {
            // Asset or selection changes reload with refresh set, through the same command as a
            // pull to refresh.
            _changes = Messenger.Subscribe<DataChangedMessage>(m => { if (m.Area == DataChangedMessage.Assets || m.Area == DataChangedMessage.Selections) RefreshCommand.Execute(); });
        }

        public override string PageTitle => Resources.FleetTitle;
        public bool FetchPositions { get => _fetchPositions; private set => SetProperty(ref _fetchPositions, value); }
        public bool IsFetchingPositions { get => _isFetchingPositions; private set => SetProperty(ref _isFetchingPositions, value); }
        public MvxInteraction RefreshDataSet { get; } = new MvxInteraction();
        public bool ShowAssetTab => !SharedContext.IsLight;
        public string AssetsTabLabel => Resources.Assets;
        public string DriversTabLabel => Resources.Drivers;
        /// <summary>
        /// Raised again in OnFiltered after every filter pass, so the empty view follows each load
        /// and search.
        /// </summary>
        public bool ShouldShowNoAssetView => !IsLoading && Items.Count == 0;
        public string NoVehiclesLabel => SharedContext.IsShowingDrivers ? Resources.NoDrivers : Resources.NoVehicles;
        public string AddVehicleNoVehicleLabel => Resources.AddVehicle;
        public string TrackVehicleLabel => Resources.TrackVehicleTitle;
        public string TrackVehicleSubLabel => Resources.TrackVehicleSubTitle;

        public IMvxCommand AssetsCommand => _assetsCommand ??= new MvxAsyncCommand(() => ShowDriversAsync(false));
        public IMvxCommand DriversCommand => _driversCommand ??= new MvxAsyncCommand(() => ShowDriversAsync(true));
        public IMvxCommand AddFavouriteCommand => _addFavouriteCommand ??= new MvxAsyncCommand(async () =>
        {
            // The create screen opens only when EnsureCanWrite returns true.
            if (EnsureCanWrite())
                await NavigationService.Navigate<CreateAssetViewModel>();
        });
        /// <summary>Scans an asset's barcode and opens that asset; like a list tap, not while the subscription is disabled.</summary>
        public IMvxCommand ScanCommand => _scanCommand ??= new MvxAsyncCommand(async () =>
        {
            if (SubscriptionDisabled)
                return;
            var code = await Get<IBarcodeScanner>().ScanContinuouslyAsync(ApiConstants.AssetBarcodeLength);
            FavouriteEntity found = null;
            // RunAsync reports success as a bool, so a blank scan, a failed lookup or no matching
            // asset opens nothing. A match is wrapped like a list row and takes the same path as a
            // tap.
            if (!string.IsNullOrEmpty(code) && await RunAsync(async () => found = await Get<IAssetService>().FindByBarcodeAsync(code)) && found != null)
                await OnSelectedAsync(new FavouriteViewModel(found));
        });

        async Task ShowDriversAsync(bool drivers)
        {
            // Set first, because FetchAsync and NoVehiclesLabel both read this shared flag.
            SharedContext.IsShowingDrivers = drivers;
            await RaisePropertyChanged(nameof(NoVehiclesLabel));
            await LoadAsync(false);
        }

        /// <summary>The assets or drivers with their positions, fetched again on every load (a tab switch, a pull to refresh).</summary>
        protected override async Task<IEnumerable<FavouriteViewModel>> FetchAsync(bool refresh)
        {
            FetchPositions = false;
            // The store call gets the refresh flag; IsChosen then drops entities outside the
            // user's selections before any position is fetched.
            var entities = await Get<IFavouritesStore>().GetAsync(SharedContext.IsShowingDrivers, refresh);
            var favourites = entities.Where(SelectionsViewModel.IsChosen).Select(e => new FavouriteViewModel(e)).ToList();
            IsFetchingPositions = true;
            // Forced fetches run side by side, and FetchPosition handles its own errors, so one
            // failing asset leaves the others and the load intact.
            await Task.WhenAll(favourites.Select(f => f.FetchPosition(true)));
            IsFetchingPositions = false;
            FetchPositions = true;
            return favourites;
        }

        protected override void OnFiltered()
        {
            // ShouldShowNoAssetView depends on Items and IsLoading, which bindings cannot follow,
            // so it is raised by hand; RefreshDataSet then tells the view to redraw its rows.
            RaisePropertyChanged(nameof(ShouldShowNoAssetView));
            RefreshDataSet.Raise();
        }

        /// <summary>The list's rows start no more position fetches once the screen is gone.</summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            FetchPositions = false;
            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// Overrides the base, which only sets SelectedItem, so a tap opens the detail screen
        /// instead.
        /// </summary>
        protected override Task OnSelectedAsync(FavouriteViewModel item) => NavigationService.Navigate<FavouriteDetailViewModel, FavouriteViewModel>(item);
    }

    /// <summary>One asset or driver: its status, its history (trips, costs, fuel purchases, newest first, by day) and what can be added.</summary>
    public class FavouriteDetailViewModel : BaseViewModel, IMvxViewModel<FavouriteViewModel>
    {
        /// <summary>
        /// Every trip, cost and fuel row loaded so far, unsorted and without headers; Trips is
        /// rebuilt from it.
        /// </summary>
        readonly List<ITripDataModel> _rows = new List<ITripDataModel>();
        /// <summary>
        /// Days the user has collapsed; never cleared on reload, so a collapsed day stays collapsed
        /// after a refresh.
        /// </summary>
        readonly HashSet<DateTime> _collapsedDays = new HashSet<DateTime>();
        readonly MvxSubscriptionToken _changes;
        /// <summary>
        /// Count of trips already fetched, used as the skip of the next page.
        /// </summary>
        int _loadedTrips;
        /// <summary>
        /// _hasMore stays true until a page comes back shorter than PageSize.
        /// </summary>
        bool _hasMore = true, _isFetchingHistory, _isFetchingPositions;
        IMvxCommand _showMap, _associated, _showMore, _addCost, _addFuel, _refresh;

        public FavouriteDetailViewModel()
        {
            // Only raises a flag; the or keeps it set until RefreshTripData clears it, whatever
            // later messages say.
            _changes = Messenger.Subscribe<DataChangedMessage>(m => ForceRefreshTripData |= m.Area == DataChangedMessage.Trips || m.Area == DataChangedMessage.Transactions);
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, and Initialize reads Favourite, so it must be
        /// set here.
        /// </summary>
        public void Prepare(FavouriteViewModel favourite) => Favourite = favourite;
        public FavouriteViewModel Favourite { get; private set; }
        public override string PageTitle => Favourite?.Name;
        public MvxObservableCollection<ITripDataModel> Trips { get; } = new MvxObservableCollection<ITripDataModel>();
        public bool NoTripDataVisible => !IsFetchingHistory && Trips.Count == 0;
        public string NoTripsLabel => Resources.NoTrips;
        public bool Associated => Favourite?.Entity.AssociatedId != null;
        public bool CanCreateCostOrFuel => Favourite != null && !Favourite.IsDriver && SharedContext.CanWrite;
        public bool ForceRefreshTripData { get; private set; }
        public bool IsFetchingHistory { get => _isFetchingHistory; private set { if (SetProperty(ref _isFetchingHistory, value)) RaisePropertyChanged(nameof(NoTripDataVisible)); } }
        public bool IsFetchingPositions { get => _isFetchingPositions; private set => SetProperty(ref _isFetchingPositions, value); }

        /// <summary>The asset's map shows in the Map tab, which this screen covers: it closes first.</summary>
        public IMvxCommand FavouriteShowMapCommand => _showMap ??= new MvxAsyncCommand(async () =>
        {
            await NavigationService.Close(this);
            await NavigationService.Navigate<MapViewModel, MapObject>(new MapObject(MapContentType.VehicleProfile, Favourite));
        });
        public IMvxCommand AssociatedSelectedCommand => _associated ??= new MvxAsyncCommand(async () =>
        {
            // The lookup gets the store and this entity; a null result opens nothing. The other
            // side opens as a further detail screen on top of this one.
            if (await Data.Drivers.AssociationLookup.FindAsync(Get<IFavouritesStore>(), Favourite.Entity) is FavouriteEntity other)
                await NavigationService.Navigate<FavouriteDetailViewModel, FavouriteViewModel>(new FavouriteViewModel(other));
        }, () => Associated);
        /// <summary>
        /// Does nothing while a page is loading or after a short last page, so repeated scroll
        /// events do not fetch the same page twice.
        /// </summary>
        public IMvxCommand ShowMoreCommand => _showMore ??= new MvxAsyncCommand(() => _hasMore && !IsFetchingHistory ? LoadHistoryAsync(false) : Task.CompletedTask);
        public IMvxCommand RefreshCommand => _refresh ??= new MvxAsyncCommand(() => Task.WhenAll(RefreshPositionAsync(), LoadHistoryAsync(true)));
        public IMvxCommand AddCostCommand => _addCost ??= new MvxAsyncCommand(() => NavigationService.Navigate<CostsViewModel, FavouriteViewModel>(Favourite), () => CanCreateCostOrFuel);
        public IMvxCommand AddFuelPurchaseCommand => _addFuel ??= new MvxAsyncCommand(() => NavigationService.Navigate<FuelPurchaseViewModel, FavouriteViewModel>(Favourite), () => CanCreateCostOrFuel);

        /// <summary>
        /// The position and the first page of history load side by side.
        /// </summary>
        public override Task Initialize() => Task.WhenAll(RefreshPositionAsync(), LoadHistoryAsync(true));

        public void RefreshTripData()
        {
            ForceRefreshTripData = false;
            // Not awaited: the caller returns while the history reloads.
            LoadHistoryAsync(true).FireAndForget();
        }

        async Task RefreshPositionAsync()
        {
            IsFetchingPositions = true;
            await Favourite.FetchPosition(true);
            IsFetchingPositions = false;
        }

        /// <summary>Loads the first page of history (restart) or the next one, with the asset's costs and fuel purchases on the first.</summary>
        async Task LoadHistoryAsync(bool restart)
        {
            IsFetchingHistory = true;
            // RunAsync's second argument is true only when restarting over rows already on screen,
            // the same flag ListViewModel passes for a refresh.
            await RunAsync(async () =>
            {
                // Example: with a PageSize of 20, the first load gets 20 trips and sets
                // _loadedTrips to 20 and _hasMore to true; the next call skips 20, gets 7, and
                // sets 27 and false.
                var skip = restart ? 0 : _loadedTrips;
                var trips = await Get<ITripService>().GetTripsAsync(Favourite.FavouriteId, Favourite.IsDriver, skip, ApiConstants.PageSize) ?? new List<TripDto>();
                if (restart)
                {
                    // A restart drops all earlier rows, trips and transactions alike, so the list
                    // starts again from the first page.
                    _rows.Clear();
                    // Drivers get no costs or fuel purchases; for an asset each transaction
                    // becomes a fuel or cost row by IsFuel. Transactions come only with the first
                    // page, so paging adds trips alone.
                    if (!Favourite.IsDriver)
                        _rows.AddRange((await Get<ITransactionService>().GetTransactionsAsync(Favourite.FavouriteId) ?? new List<TransactionDto>())
                            .Select(t => t.IsFuel ? (ITripDataModel)new FuelPurchaseItemViewModel(t) : new CostViewModel(t)));
                }
                _rows.AddRange(trips.Select(t => new TripViewModel(t, Favourite)));
                _loadedTrips = skip + trips.Count;
                _hasMore = trips.Count == ApiConstants.PageSize;
                BuildRows();
            }, restart && Trips.Count > 0);
            // Cleared once RunAsync returns, whatever it reported, so the empty view can show
            // after a failed load too.
            IsFetchingHistory = false;
        }

        void BuildRows()
        {
            var rows = new List<ITripDataModel>();
            // Rows are grouped by the calendar date of SortTime, days newest first; header rows
            // are skipped so they are never grouped as data.
            foreach (var day in _rows.Where(r => !(r is TripHeaderViewModel)).GroupBy(r => r.SortTime.Date).OrderByDescending(g => g.Key))
            {
                rows.Add(new TripHeaderViewModel(day.Key, ToggleDay));
                // A collapsed day keeps its header but none of its rows, so tapping the header can
                // open it again.
                if (!_collapsedDays.Contains(day.Key))
                    rows.AddRange(day.OrderByDescending(r => r.SortTime));
            }
            Trips.ReplaceWith(rows);
            RaisePropertyChanged(nameof(NoTripDataVisible));
        }

        void ToggleDay(TripHeaderViewModel header)
        {
            // Remove returns false when the day was not collapsed, so one call toggles either way.
            if (!_collapsedDays.Remove(header.SortTime.Date))
                _collapsedDays.Add(header.SortTime.Date);
            BuildRows();
        }
    }
}
