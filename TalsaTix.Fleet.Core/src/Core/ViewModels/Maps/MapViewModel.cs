/*
 * Drives one map screen. Initialize builds a context through EnsureContext, either a fleet or
 * favourite context or a trip context, and that context loads the MapSource pins and OverlaySource
 * lines the view binds to. While the view is shown, a PositionRefresher re-fetches favourite
 * positions, rebuilds the clusters and recentres on the followed favourite. The view supplies the
 * ShouldCluster, MapBounds and DiagonalSize delegates and answers the MvxInteractions this class
 * raises (open or close the pin dialog, centre, share, reset bindings). Sharing has two steps: a
 * command fills ShareInfo and raises ShareInteraction, then the view takes a snapshot and calls
 * DoShareInfoAsync with its path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Controls;
using TalsaTix.Fleet.Core.Data;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.ViewModels.Favourites;
using TalsaTix.Fleet.Data.Common.Enums;
using TalsaTix.Fleet.Language;
using TMapViews.Models;

namespace TalsaTix.Fleet.Core.ViewModels.Maps
{
    /// <summary>
    /// The map: its pins and overlays (from the context: the fleet or a trip), selection, follow and trail,
    /// clustering, the map tools' choices, sharing, and the periodic position refresh while shown.
    /// </summary>
    public class MapViewModel : BaseViewModel, IMvxViewModel<MapObject>
    {
        /// <summary>
        /// MaxAssetsSelected and MaxDriversSelected compare against this limit with a strict
        /// greater-than, so a count equal to the limit raises no warning.
        /// </summary>
        const int MaxUnclusteredPins = Constants.MapConstants.MaxUnclusteredPins;
        IMapAnnotationViewModel _selectedItem;
        FavouriteViewModel _activeTrail, _followed;
        bool _isShowingNetworkActivity, _emailContentReady, _mapReady;
        /// <summary>
        /// Calls RefreshPositionsAsync on a timer. ViewAppeared starts it and ViewDisappeared stops
        /// it, so positions are refreshed only while the map is on screen.
        /// </summary>
        readonly Tracking.PositionRefresher _refresher;
        IMvxCommand _itemSelected, _mapClicked, _mapReadyCommand, _autoMoveCompleted, _reassess, _stopAutoRecenter;

        public MapViewModel()
        {
            // Defaults to the fleet map, which Prepare replaces when navigation passes a
            // MapObject.
            MapObject = new MapObject(MapContentType.Favourite);
            _refresher = new Tracking.PositionRefresher(RefreshPositionsAsync);
            // These app bar buttons only raise interactions; the view opens the map tools or
            // centres the camera.
            AddAppBarButton(AppBarButtonType.LayerSwitch, AppBarButtonPosition.Right, 1, new MvxCommand(() => ToolsInteraction.Raise()));
            AddAppBarButton(AppBarButtonType.MyLocation, AppBarButtonPosition.Right, 2, new MvxCommand(() => CenterInteraction.Raise()));
        }

        public void Prepare(MapObject mapObject)
        {
            // A null argument keeps the default fleet map. Clearing ContextViewModel makes
            // EnsureContext build a new context for the new MapObject instead of reusing the old
            // one.
            MapObject = mapObject ?? MapObject;
            ContextViewModel = null;
        }

        public MapObject MapObject { get; private set; }
        public IMapContextViewModel ContextViewModel { get; private set; }
        public MapViewModel Instance => this;
        /// <summary>
        /// The title falls back in order: the favourite's name, then the trip's name, then the
        /// generic map title.
        /// </summary>
        public override string PageTitle => MapObject.Favourite?.Name ?? MapObject.Trip?.Name ?? Resources.MapTitle;
        public FleetEnum.MeasurementUnit MeasurementUnit => Settings.MeasurementUnit;

        /// <summary>
        /// Set by the view, which knows whether two pins overlap on screen. ReassessAsync passes
        /// null instead while clustering is not allowed, and every favourite then keeps its own
        /// pin.
        /// </summary>
        public Func<IMapAnnotationViewModel, IMapAnnotationViewModel, Task<bool>> ShouldCluster { get; set; }
        public Func<Task<(double southWestLat, double southWestLon, double northEastLat, double northEastLon)>> MapBounds { get; set; }
        public Func<Task<double>> DiagonalSize { get; set; }

        public MvxInteraction ToolsInteraction { get; } = new MvxInteraction();
        public MvxInteraction CenterInteraction { get; } = new MvxInteraction();
        public MvxInteraction OpenDialogInteraction { get; } = new MvxInteraction();
        public MvxInteraction CloseDialogInteraction { get; } = new MvxInteraction();
        public MvxInteraction ShareInteraction { get; } = new MvxInteraction();
        public MvxInteraction ResetBindingsInteraction { get; } = new MvxInteraction();

        public int MapViewType { get => Settings.MapViewType; set { Settings.MapViewType = value; RaisePropertyChanged(); } }
        public bool ShowUserLocation { get => Settings.ShowUserLocation; set { Settings.ShowUserLocation = value; RaisePropertyChanged(); } }
        public bool ClusteringEnabled
        {
            get => Settings.Clustering;
            set
            {
                Settings.Clustering = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(AllowClustering));
                // Rebuilds the pins at once so the map reflects the new setting without waiting
                // for the next refresh.
                ReassessClustersAndTrailCommand.Execute();
            }
        }
        /// <summary>
        /// Following a favourite turns clustering off, so the followed pin is never merged into a
        /// cluster pin.
        /// </summary>
        public bool AllowClustering => ClusteringEnabled && Followed == null;
        /// <summary>
        /// Empty on a trip map or before the context exists, so the warning counts below are then
        /// zero.
        /// </summary>
        IEnumerable<FavouriteViewModel> Favourites => (ContextViewModel as FavouritesMapViewModel)?.FavouriteList ?? Enumerable.Empty<FavouriteViewModel>();
        public bool MaxAssetsSelected => Favourites.Count(f => !f.IsDriver) > MaxUnclusteredPins;
        public bool MaxDriversSelected => Favourites.Count(f => f.IsDriver) > MaxUnclusteredPins;
        public string MaxMapWarning => string.Format(Resources.MaxMapWarning, MaxUnclusteredPins);

        public string AssetLabels => Resources.AssetLabels;
        public string AssetDescriptionLabel => Resources.AssetDescription;
        public string RegistrationNumberLabel => Resources.RegistrationNumber;
        public string FleetNumberLabel => Resources.FleetNumber;
        public string AssetIdLabel => Resources.AssetId;
        public string DriverNameLabel => Resources.DriverName;
        public string DriverIdLabel => Resources.DriverId;
        public string EmployeeNumberLabel => Resources.EmployeeNumber;
        public string SpeedLabel => Resources.Speed;
        public string IgnitionStatusLabel => Resources.IgnitionStatus;

        /// <summary>The values shown in the labels beside the pins (set by the map tools); setting them redraws the pins.</summary>
        public List<AssetsLabelsOptions> AssetLabelOptions
        {
            get => Settings.AssetLabels;
            set
            {
                // A null value is saved as an empty list. Every favourite pin is then redrawn so
                // its labels match the new choice.
                Settings.AssetLabels = value ?? new List<AssetsLabelsOptions>();
                foreach (var favourite in Favourites)
                    favourite.RedrawAnnotationIcon.Raise();
            }
        }

        public bool IsShowingNetworkActivity { get => _isShowingNetworkActivity; set => SetProperty(ref _isShowingNetworkActivity, value); }
        public bool MapReady { get => _mapReady; private set => SetProperty(ref _mapReady, value); }
        public bool MapReadyCentering { get; set; }
        /// <summary>
        /// Starts true. StopAutoRecenterCommand clears it, and the end of an automatic camera move
        /// sets it again only while something is followed.
        /// </summary>
        public bool AutoRecenter { get; private set; } = true;
        public IMapAnnotationViewModel SelectedItem { get => _selectedItem; set => SetProperty(ref _selectedItem, value); }
        public FavouriteViewModel ActiveTrail { get => _activeTrail; private set => SetProperty(ref _activeTrail, value); }
        /// <summary>
        /// AllowClustering depends on Followed, so bound views are told that it changed too.
        /// </summary>
        public FavouriteViewModel Followed { get => _followed; private set { if (SetProperty(ref _followed, value)) RaisePropertyChanged(nameof(AllowClustering)); } }
        public TripViewModel SelectedTrip => (ContextViewModel as TripMapViewModel)?.SelectedTrip;

        public ShareInfo ShareInfo { get; set; } = new ShareInfo();
        public ShareInfoViewModel ShareInfoViewModel { get; } = new ShareInfoViewModel();
        public bool IsSharing { get; set; }
        public bool EmailContentReady { get => _emailContentReady; set => SetProperty(ref _emailContentReady, value); }

        /// <summary>
        /// An argument that is not an annotation becomes null, and Select then ignores it.
        /// </summary>
        public IMvxCommand ItemSelectedCommand => _itemSelected ??= new MvxCommand<object>(item => Select(item as IMapAnnotationViewModel));
        public IMvxCommand MapClickedCommand => _mapClicked ??= new MvxCommand(UnselectAnnotation);
        /// <summary>
        /// The map may have received its sources before it could draw them, so the bindings are
        /// reset first and the camera is centred after that.
        /// </summary>
        public IMvxCommand MapReadyCommand => _mapReadyCommand ??= new MvxCommand(() =>
        {
            MapReady = true;
            MapReadyCentering = true;
            ResetBindingsInteraction.Raise();
            CenterInteraction.Raise();
        });
        public IMvxCommand MapCameraAutoMoveCompletedCommand => _autoMoveCompleted ??= new MvxCommand(() => AutoRecenter = Followed != null);
        public IMvxCommand StopAutoRecenterCommand => _stopAutoRecenter ??= new MvxCommand(() => AutoRecenter = false);
        public IMvxCommand ReassessClustersAndTrailCommand => _reassess ??= new MvxAsyncCommand(ReassessAsync);

        /// <summary>
        /// Built lazily and cached until Prepare clears it. Trip and EditTrip content get a trip
        /// context, and any other content type gets the favourites context, focused on
        /// MapObject.Favourite when one is set.
        /// </summary>
        IMapContextViewModel EnsureContext() => ContextViewModel ??= MapObject.MapContentType == MapContentType.Trip || MapObject.MapContentType == MapContentType.EditTrip
            ? new TripMapViewModel(this, MapObject.Trip)
            : (IMapContextViewModel)new FavouritesMapViewModel(this, MapObject.Favourite);

        /// <summary>
        /// Both context classes implement IDataLoader, so the cast holds for either one that
        /// EnsureContext returns.
        /// </summary>
        public override Task Initialize() => RunAsync(() => ((Interfaces.IDataLoader)EnsureContext()).LoadAsync());

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // The user's refresh rate is raised to the configured minimum. For example, a setting
            // below MinRefreshSeconds refreshes every MinRefreshSeconds instead.
            _refresher.Start(TimeSpan.FromSeconds(Math.Max(Constants.MapConstants.MinRefreshSeconds, Settings.MapRefreshRateSeconds)));
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            _refresher.Stop();
        }

        async Task RefreshPositionsAsync()
        {
            // Trip maps have no live positions, so the refresh does nothing there.
            if (!(ContextViewModel is FavouritesMapViewModel favourites))
                return;
            IsShowingNetworkActivity = true;
            try
            {
                // Passes force true, unlike the first load, which passes false.
                await favourites.FetchPositionsAsync(true);
                await ReassessAsync();
                // Recentres only when a favourite is followed and the user has not moved the
                // camera since.
                if (Followed != null && AutoRecenter)
                    CenterInteraction.Raise();
            }
            finally
            {
                // Cleared in finally so the activity indicator stops even when the fetch or the
                // reassessment throws.
                IsShowingNetworkActivity = false;
            }
        }

        /// <summary>
        /// Has no effect for a trip context because the cast yields null, and Task.CompletedTask is
        /// returned instead.
        /// </summary>
        Task ReassessAsync() => (EnsureContext() as FavouritesMapViewModel)?.ReassessAsync(AllowClustering ? ShouldCluster : null) ?? Task.CompletedTask;

        void Select(IMapAnnotationViewModel item)
        {
            if (item == null)
                return;
            // Only one pin is selected at a time: all other pins are cleared before this one is
            // marked, and the dialog is opened last.
            foreach (var other in EnsureContext().MapSource.Where(a => a != item))
                other.IsSelected = false;
            item.IsSelected = true;
            SelectedItem = item;
            OpenDialogInteraction.Raise();
        }

        public void UnselectAnnotation()
        {
            foreach (var item in EnsureContext().MapSource)
                item.IsSelected = false;
            CloseDialogInteraction.Raise();
        }

        public event EventHandler<MVP.Events.FollowChangedEventArgs> FollowChanged;

        public void Follow(FavouriteViewModel favourite)
        {
            // Acts as a toggle. While A is followed, Follow(B) unfollows A and follows B. Calling
            // Follow(B) again sets Followed to null and B.IsFollowed to false, and FollowChanged
            // then carries null.
            var follow = Followed != favourite;
            if (Followed != null)
                Followed.IsFollowed = false;
            Followed = follow ? favourite : null;
            favourite.IsFollowed = follow;
            // Following turns automatic recentring on, and unfollowing turns it off.
            AutoRecenter = follow;
            FollowChanged?.Invoke(this, new MVP.Events.FollowChangedEventArgs(Followed));
            if (follow)
                CenterInteraction.Raise();
        }

        /// <summary>Shows the favourite's recent trail on the map, or hides it when it is the one shown.</summary>
        public async Task ToggleActiveTrail(FavouriteViewModel favourite)
        {
            if (!(EnsureContext() is FavouritesMapViewModel context) || favourite == null)
                return;
            // The flag on the current trail owner is cleared before the fetch.
            if (ActiveTrail != null)
                ActiveTrail.IsTrailActive = false;
            // Asking for the trail that is already shown hides it. points then stays null, and
            // SetTrail(null) empties the overlay.
            var show = ActiveTrail != favourite;
            List<TrailPointDto> points = null;
            // When the fetch fails, the method returns before ActiveTrail, the overlay or the pins
            // change.
            if (show && !await RunAsync(async () => points = await Get<IAssetService>().GetTrailAsync(favourite.FavouriteId, favourite.IsDriver)))
                return;
            ActiveTrail = show ? favourite : null;
            favourite.IsTrailActive = show;
            // Each trail point takes the favourite's icon and colour so its marker matches the
            // favourite's pin.
            context.SetTrail(points?.Select(p => (PositionViewModel)new TrailPositionViewModel(p, this) { FavouriteIcon = favourite.Icon, FavouriteIconColour = favourite.IconColor }).ToList());
            // Reassessing is what adds the trail points to MapSource, after the pins.
            await ReassessAsync();
            ResetBindingsInteraction.Raise();
            CenterInteraction.Raise();
        }

        /// <summary>
        /// Builds the share data for a trip's share button. The description joins the start and end
        /// times with the start and end addresses.
        /// </summary>
        public ShareInfo CreateMapObject(TripViewModel trip) => new ShareInfo
        {
            FavouriteId = trip.FavouriteId,
            IsDriver = trip.IsDriver,
            AssociatedName = trip.AssociatedName,
            MapContentType = MapContentType.Trip,
            MapShareType = MapShareType.TripShareButton,
            Description = $"{trip.TripStartTime} - {trip.TripEndTime}: {trip.StartAddress} - {trip.EndAddress}"
        };

        /// <summary>Writes the e-mail for the snapshot at <paramref name="attachmentPath"/> and tells the view it is ready to send.</summary>
        public Task DoShareInfoAsync(string attachmentPath)
        {
            ShareInfo.Attachment = attachmentPath;
            var position = ShareInfo.FavouritePosition;
            // The subject uses the associated name and falls back to the description.
            ShareInfoViewModel.Subject = string.Format(Resources.ShareSubject, ShareInfo.AssociatedName ?? ShareInfo.Description);
            // The movement body is used only for ShareMovement with a known position, and
            // Coordinate prints it with five decimals in invariant culture. Any other case gets
            // the snapshot body.
            ShareInfoViewModel.Body = ShareInfo.MapShareType == MapShareType.ShareMovement && position != null
                ? string.Format(Resources.ShareMovementBody, ShareInfo.AssociatedName, position.Address, new Coordinate(position.Latitude, position.Longitude), position.Timestamp?.ToString("g"))
                : string.Format(Resources.ShareSnapshotBody, ShareInfo.Description ?? ShareInfo.AssociatedName);
            // Tells the bound view that the subject, body and attachment can now be sent.
            EmailContentReady = true;
            return Task.CompletedTask;
        }
    }

    /// <summary>The fleet (or one favourite) on the map, with the active trail.</summary>
    public class FavouritesMapViewModel : IMapContextViewModel, Interfaces.IDataLoader
    {
        readonly MapViewModel _parent;
        readonly FavouriteViewModel _focus;
        List<PositionViewModel> _trail = new List<PositionViewModel>();

        public FavouritesMapViewModel(MapViewModel parent, FavouriteViewModel focus)
        {
            _parent = parent;
            _focus = focus;
        }

        public MvxObservableCollection<FavouriteViewModel> FavouriteList { get; } = new MvxObservableCollection<FavouriteViewModel>();
        public MvxObservableCollection<IMapAnnotationViewModel> MapSource { get; } = new MvxObservableCollection<IMapAnnotationViewModel>();
        public MvxObservableCollection<IBindingMapOverlay> OverlaySource { get; } = new MvxObservableCollection<IBindingMapOverlay>();

        public async Task LoadAsync()
        {
            var store = MvvmCross.Mvx.IoCProvider.Resolve<IFavouritesStore>();
            // With a focus favourite, only that favourite is shown. Otherwise both result sets
            // from the store are joined and filtered to the ones chosen in Selections.
            var entities = _focus != null
                ? new[] { _focus.Entity }
                : (await store.GetAsync(false)).Concat(await store.GetAsync(true)).Where(Selections.SelectionsViewModel.IsChosen);
            FavouriteList.ReplaceWith(entities.Select(e => new FavouriteViewModel(e, _parent)));
            await FetchPositionsAsync(false);
            // The first pins are built without clustering. Later reassessments apply ShouldCluster
            // when it is allowed.
            await ReassessAsync(null);
        }

        /// <summary>
        /// Fetches all favourites' positions concurrently and completes when every fetch has
        /// finished.
        /// </summary>
        public Task FetchPositionsAsync(bool force) => Task.WhenAll(FavouriteList.Select(f => f.FetchPosition(force)));

        public void SetTrail(List<PositionViewModel> trail)
        {
            _trail = trail ?? new List<PositionViewModel>();
            // The trail line is added only when the trail has points. An empty or null trail
            // removes it.
            OverlaySource.ReplaceWith(_trail.Count > 0 ? new IBindingMapOverlay[] { new TrailOverlay(_trail) } : new IBindingMapOverlay[0]);
        }

        /// <summary>Rebuilds the pins: favourites whose pins overlap (as the view judges) become one cluster pin.</summary>
        public async Task ReassessAsync(Func<IMapAnnotationViewModel, IMapAnnotationViewModel, Task<bool>> shouldCluster)
        {
            // Grouping is greedy. Each favourite with a position is compared with the first member
            // of each existing group in turn and joins the first match, or else starts a new
            // group. For A, B and C, where B overlaps A and C overlaps B but not A, the groups are
            // {A,B} and {C}.
            var groups = new List<ClusterViewModel>();
            foreach (var favourite in FavouriteList.Where(f => f.HasPosition))
            {
                ClusterViewModel group = null;
                if (shouldCluster != null)
                    foreach (var candidate in groups)
                        if (await shouldCluster(favourite, candidate.ClusteredAnnotations[0]))
                        {
                            group = candidate;
                            break;
                        }
                if (group == null)
                    groups.Add(new ClusterViewModel(favourite) { ParentMapViewModel = _parent });
                else
                    group.ClusteredAnnotations.Add(favourite);
            }
            // A one-member group is shown as the favourite's own pin, not as a cluster. Trail
            // points follow the pins.
            MapSource.ReplaceWith(groups.Select(g => g.ClusteredAnnotations.Count == 1 ? g.ClusteredAnnotations[0] : (IMapAnnotationViewModel)g).Concat(_trail));
        }
    }

    /// <summary>A trip on the map: its route, start and end, and its events.</summary>
    public class TripMapViewModel : IEventMapContextViewModel, Interfaces.IDataLoader
    {
        readonly MapViewModel _parent;

        public TripMapViewModel(MapViewModel parent, TripViewModel trip)
        {
            _parent = parent;
            SelectedTrip = trip;
        }

        public TripViewModel SelectedTrip { get; set; }
        public TripEventViewModel SelectedEvent { get; set; }
        public List<PositionViewModel> PositionList { get; private set; } = new List<PositionViewModel>();
        public MvxObservableCollection<IMapAnnotationViewModel> MapSource { get; } = new MvxObservableCollection<IMapAnnotationViewModel>();
        public MvxObservableCollection<IBindingMapOverlay> OverlaySource { get; } = new MvxObservableCollection<IBindingMapOverlay>();

        public async Task LoadAsync()
        {
            // Without a trip nothing loads, and both sources stay empty.
            if (SelectedTrip == null)
                return;
            SelectedTrip.ParentMapViewModel = _parent;
            var trips = MvvmCross.Mvx.IoCProvider.Resolve<ITripService>();
            // A null service result counts as an empty list, so the mapping below never sees null.
            var points = await trips.GetTripPositionsAsync(SelectedTrip.Id) ?? new List<TrailPointDto>();
            var events = await trips.GetTripEventsAsync(SelectedTrip.Id) ?? new List<TripEventDto>();
            // With three points the kinds are start, position, end. A single point is marked
            // TripStart, because the first test wins.
            PositionList = points.Select((p, i) => new PositionViewModel(p, i == 0 ? MapTripOption.TripStart : i == points.Count - 1 ? MapTripOption.TripEnd : MapTripOption.Position)
            {
                Trip = SelectedTrip, ParentMapViewModel = _parent, FavouriteIcon = SelectedTrip.FavouriteIcon, FavouriteIconColour = SelectedTrip.FavouriteIconColour
            }).ToList();
            // A route line needs at least two points.
            OverlaySource.ReplaceWith(PositionList.Count > 1 ? new IBindingMapOverlay[] { new TrailOverlay(PositionList) } : new IBindingMapOverlay[0]);
            // Middle positions appear only on the route line. The pins are the start, the end and
            // the trip's events.
            MapSource.ReplaceWith(PositionList.Where(p => p.MapTripOption != MapTripOption.Position)
                .Concat<IMapAnnotationViewModel>(events.Select(e => new TripEventViewModel(e) { ParentMapViewModel = _parent })));
            // The map may have been ready before the trip came: draw its route and frame it now.
            _parent.ResetBindingsInteraction.Raise();
            _parent.CenterInteraction.Raise();
        }
    }
}
