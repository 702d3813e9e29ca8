/*
 * Provides the rows and pages for a favourite's trip history: trip and sub-trip rows, day headers,
 * driving events, the sub-trip and event lists, video playback, classification picking and trip
 * editing. TripViewModel wraps a TripDto and formats its values with the user's measurement unit.
 * It opens the map, sub-trip, event and edit pages, passing itself as the parameter.
 * EditTripViewModel edits a JSON copy of that trip; after the server saves the change, it pushes
 * the returned TripDto into both the copy and the original and then publishes a Trips message.
 * SubTripsViewModel groups the server's sub trips under day header rows in start-time order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using TalsaTix.Fleet.Core.Extensions;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Helpers.Interfaces;
using TalsaTix.Fleet.Core.Messenger;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.Services.Requests;
using TalsaTix.Fleet.Core.ViewModels;
using TalsaTix.Fleet.Core.ViewModels.DirtyCheckModels;
using TalsaTix.Fleet.Core.ViewModels.Favourites;
using TalsaTix.Fleet.Core.ViewModels.Maps;
using TalsaTix.Fleet.Data.Settings;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Models;
using TalsaTix.Fleet.Utilities.Util;
using static TalsaTix.Mobile.Core.WebApi.Shared.Constants;

namespace TalsaTix.Fleet.Core
{
    /// <summary>A row of a favourite's history (day header, trip, event, cost or fuel purchase).</summary>
    public interface ITripDataModel
    {
        /// <summary>
        /// The time by which rows of the history are ordered.
        /// </summary>
        DateTimeOffset SortTime { get; }
    }

    public interface ITripBaseModel
    {
        bool IsDriver { get; }
        string MovementStatus { get; }
        MapViewModel ParentMapViewModel { get; }
    }

    public class TripViewModel : MvxViewModel, ITripDataModel, ITripBaseModel
    {
        TripDto _dto;
        string _imageUrl, _movementStatus;
        bool _isDirty;
        IMvxCommand _showStart, _showEnd, _showDetails, _showSubTrips, _showEvents, _editTrip;

        public TripViewModel(TripDto dto, FavouriteViewModel favourite = null)
        {
            _dto = dto;
            Favourite = favourite;
            // The image and movement status are copied from the favourite once; after that they
            // are this row's own values and can be set independently.
            _imageUrl = favourite?.ImageUrl;
            _movementStatus = favourite?.MovementStatus;
        }

        static T Get<T>() where T : class => Mvx.IoCProvider.Resolve<T>();
        /// <summary>
        /// Read from the settings on each access, so a unit change shows as soon as the properties
        /// are raised again.
        /// </summary>
        static FleetEnum.MeasurementUnit Unit => Get<IUserSettings>().MeasurementUnit;
        public TripDto Dto => _dto;
        public FavouriteViewModel Favourite { get; }
        public ISharedContext SharedContext => Get<ISharedContext>();
        public MapViewModel ParentMapViewModel { get; set; }
        public DateTimeOffset SortTime => _dto.StartTime;
        public long Id => _dto.Id;
        public long FavouriteId => _dto.FavouriteId;
        /// <summary>
        /// Writes straight into the wrapped TripDto.
        /// </summary>
        public bool IsDriver { get => _dto.IsDriver; set { _dto.IsDriver = value; RaisePropertyChanged(); } }
        public string Name => Favourite?.Name;
        public string FavouriteIcon => Favourite?.Icon;
        public string FavouriteIconColour => Favourite?.IconColor;
        public string ImageUrl { get => _imageUrl; set => SetProperty(ref _imageUrl, value); }
        public string MovementStatus { get => _movementStatus; set => SetProperty(ref _movementStatus, value); }
        public string AssociatedName => _dto.AssociatedName;
        /// <summary>
        /// Distance and MaxSpeed use the device culture with no unit conversion, unlike the Display
        /// variants, which follow the user's measurement unit.
        /// </summary>
        public string Distance => _dto.DistanceKm.ToString("0.##", CultureInfo.CurrentCulture);
        public string DisplayDistance => FormatUtil.Distance(_dto.DistanceKm, Unit);
        public string MaxSpeed => Math.Round(_dto.MaxSpeed).ToString(CultureInfo.CurrentCulture);
        public string DisplayMaxSpeed => FormatUtil.Speed(_dto.MaxSpeed, Unit);
        public string DisplayOdometer => FormatUtil.Distance(_dto.Odometer, Unit);
        /// <summary>
        /// A trip without an end time shows the in-progress text instead of a duration.
        /// </summary>
        public string Duration => _dto.EndTime is DateTimeOffset end ? FormatUtil.Duration(end - _dto.StartTime) : Resources.InProgress;
        public string TripStartTime => FormatUtil.Time(_dto.StartTime, "t");
        public string TripEndTime => FormatUtil.Time(_dto.EndTime, "t");
        public string TripStartTimeLabel => Resources.Start;
        public string TripEndTimeLabel => _dto.EndTime == null ? Resources.InProgress : Resources.End;
        public string StartAddress => _dto.StartAddress ?? Resources.NoAddress;
        public string EndAddress => _dto.EndAddress ?? Resources.NoAddress;
        public string StartAddressForTrip => StartAddress;
        public string EndAddressForTrip => EndAddress;
        public bool HasStartPosition => _dto.StartLatitude.HasValue && _dto.StartLongitude.HasValue;
        public bool HasEndPosition => _dto.EndLatitude.HasValue && _dto.EndLongitude.HasValue;
        public int NumberOfSubTrips => _dto.NumberOfSubTrips;
        public int NumberOfEvents => _dto.NumberOfEvents;
        public string DisplayNumberOfSubtrips => string.Format(Resources.SubTripsCount, NumberOfSubTrips);
        public string DisplayNumberOfEvents => string.Format(Resources.EventsCount, NumberOfEvents);
        public string DisplayFuelConsumption => _dto.FuelConsumption is double f ? string.Format(CultureInfo.CurrentCulture, Resources.FuelConsumptionFormat, f) : null;
        /// <summary>
        /// Compares nullable values, so the result is false when either consumption figure is
        /// missing.
        /// </summary>
        public bool ExceedsTargetedFuel => _dto.FuelConsumption > _dto.TargetFuelConsumption;
        /// <summary>
        /// A trip without a classification shows id 0 and the Unclassified name.
        /// </summary>
        public TripClassification Classification => new TripClassification { Id = _dto.ClassificationId ?? 0, Name = _dto.ClassificationName ?? Resources.Unclassified };
        public string Comments => _dto.Comments;
        public bool HasReadPermission => SharedContext.HasPermission(CorePermissions.CAN_READ_TRIP_CLASSIFICATION);
        /// <summary>
        /// Editing needs both the trip-editing permission and a session that can write.
        /// </summary>
        public bool HasEditPermission => SharedContext.HasPermission(CorePermissions.CAN_EDIT_TRIPS) && SharedContext.CanWrite;
        public bool IsDirty { get => _isDirty; set => SetProperty(ref _isDirty, value); }

        static IMvxNavigationService Navigation => Get<IMvxNavigationService>();
        Task ShowOnMap() => Navigation.Navigate<MapViewModel, MapObject>(new MapObject(MapContentType.Trip, Favourite, this));
        /// <summary>
        /// Start, end and details all open the same trip map. The start and end commands are
        /// enabled only when that position exists.
        /// </summary>
        public IMvxCommand ShowStartCommand => _showStart ??= new MvxAsyncCommand(ShowOnMap, () => HasStartPosition);
        public IMvxCommand ShowEndCommand => _showEnd ??= new MvxAsyncCommand(ShowOnMap, () => HasEndPosition);
        public IMvxCommand ShowDetailsCommand => _showDetails ??= new MvxAsyncCommand(ShowOnMap);
        /// <summary>
        /// Sub trips open only when there is more than one; events open when there is at least one.
        /// </summary>
        public IMvxCommand ShowSubTripsCommand => _showSubTrips ??= new MvxAsyncCommand(() => Navigation.Navigate<SubTripsViewModel, TripViewModel>(this), () => NumberOfSubTrips > 1);
        public IMvxCommand ShowEventsCommand => _showEvents ??= new MvxAsyncCommand(() => Navigation.Navigate<TripEventsViewModel, TripViewModel>(this), () => NumberOfEvents > 0);
        public IMvxCommand EditTripCommand => _editTrip ??= new MvxAsyncCommand(() => Navigation.Navigate<EditTripViewModel, TripViewModel>(this), () => HasEditPermission);

        /// <summary>
        /// Replaces the whole TripDto and raises every property, since any field may have changed.
        /// </summary>
        public void Update(TripDto dto)
        {
            _dto = dto;
            RaiseAllPropertiesChanged();
        }
    }

    public class SubTripViewModel : TripViewModel
    {
        /// <summary>
        /// The id that marks day header rows in the sub trip list.
        /// </summary>
        public const long HeaderId = -10;
        public SubTripViewModel(TripDto dto, FavouriteViewModel favourite) : base(dto, favourite) { }
        /// <summary>A day header row of the sub trip list.</summary>
        public static SubTripViewModel Header(DateTimeOffset day) => new SubTripViewModel(new TripDto { Id = HeaderId, StartTime = day }, null);
        public long TripId => Id;
        public string StartTimeStampIsoDTStr => SortTime.ToString("o", CultureInfo.InvariantCulture);
    }

    /// <summary>A day in a favourite's history; tapping it folds or unfolds the day's rows.</summary>
    public class TripHeaderViewModel : ITripDataModel
    {
        public TripHeaderViewModel(DateTimeOffset day, Action<TripHeaderViewModel> toggle)
        {
            SortTime = day;
            // The owner supplies the folding logic; the command only passes this header back to
            // it.
            TripHeaderCommand = new MvxCommand(() => toggle(this));
        }

        public DateTimeOffset SortTime { get; }
        public string StartTimeIsoDTStr => SortTime.ToString("o", CultureInfo.InvariantCulture);
        public IMvxCommand TripHeaderCommand { get; }
    }

    /// <summary>A driving event of a trip: in the trip's event list, on the map, and in the event dialog.</summary>
    public class TripEventViewModel : MapAnnotationViewModel, ITripDataModel
    {
        public TripEventViewModel(TripEventDto dto)
        {
            Dto = dto;
            // Location is set from the event's coordinates for the map annotation, and
            // EventAddress also passes it to the address text.
            Location = new Coordinate(dto.Latitude, dto.Longitude);
        }

        public TripEventDto Dto { get; }
        public DateTimeOffset SortTime => Dto.Time;
        public string Name => Dto.Name;
        public string Description => Dto.Description;
        public string Driver => Dto.DriverName;
        public string ReturnedValue => Dto.Value;
        public string StartTime => FormatUtil.Time(Dto.Time, "g");
        public string EventAddress => ViewModels.Addresses.AddressText.Of(Dto.Address, Location);
        public string ImageUrl => Dto.ImageUrl;
        public string CompanyLogo => Dto.CompanyLogoUrl;
        public string VideoUrl => Dto.VideoUrl;
        public bool HasVideo => !string.IsNullOrEmpty(Dto.VideoUrl);
        public bool HasDriverImage => !string.IsNullOrEmpty(Dto.ImageUrl);
        public bool HasNoMedia => !HasVideo && !HasDriverImage;
        public override string ToString() => $"{Name} {EventAddress} {Driver}";
    }

    public class SubTripsViewModel : BaseViewModel, IMvxViewModel<TripViewModel>
    {
        TripViewModel _trip;
        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so _trip is set by the time the sub trips
        /// load.
        /// </summary>
        public void Prepare(TripViewModel trip) => _trip = trip;
        public override string PageTitle => Resources.SubTripsTitle;
        public MvxObservableCollection<SubTripViewModel> SubTrips { get; } = new MvxObservableCollection<SubTripViewModel>();
        public override Task Initialize() => FetchSubTrips();

        public Task FetchSubTrips() => RunAsync(async () =>
        {
            var rows = new List<SubTripViewModel>();
            // A null reply is treated as no sub trips. Sorting by start time lets a single pass
            // place the day headers.
            foreach (var dto in (await Get<ITripService>().GetSubTripsAsync(_trip.Id) ?? new List<TripDto>()).OrderBy(t => t.StartTime))
            {
                // A header goes in before the first row and whenever the date changes, compared on
                // each value's own offset date. For example, trips on Monday at 09:00 and 17:00
                // and on Tuesday at 08:00 give header, trip, trip, header, trip.
                if (rows.Count == 0 || rows[rows.Count - 1].SortTime.Date != dto.StartTime.Date)
                    rows.Add(SubTripViewModel.Header(dto.StartTime));
                // Each row takes its movement status from the parent trip.
                rows.Add(new SubTripViewModel(dto, _trip.Favourite) { MovementStatus = _trip.MovementStatus });
            }
            // The whole list is swapped in one call rather than row by row.
            SubTrips.ReplaceWith(rows);
        });
    }

    public class TripEventsViewModel : ListViewModel<TripEventViewModel>, IMvxViewModel<TripViewModel>
    {
        TripViewModel _trip;
        public void Prepare(TripViewModel trip) => _trip = trip;
        public override string PageTitle => Resources.TripEventsTitle;
        public Task FetchTripEvents() => LoadAsync(true);

        protected override async Task<IEnumerable<TripEventViewModel>> FetchAsync(bool refresh) =>
            (await Get<ITripService>().GetTripEventsAsync(_trip.Id) ?? new List<TripEventDto>()).Select(e => new TripEventViewModel(e));

        /// <summary>
        /// An event with a video opens the player; any other event opens the map of the whole trip,
        /// not of the single event.
        /// </summary>
        protected override Task OnSelectedAsync(TripEventViewModel item) => item.HasVideo
            ? NavigationService.Navigate<PlayVideoViewModel, string>(item.VideoUrl)
            : NavigationService.Navigate<MapViewModel, MapObject>(new MapObject(MapContentType.Trip, _trip.Favourite, _trip));
    }

    public class PlayVideoViewModel : BaseViewModel, IMvxViewModel<string>
    {
        string _videoUrl;
        public void Prepare(string videoUrl) => VideoUrl = videoUrl;
        public string VideoUrl { get => _videoUrl; private set => SetProperty(ref _videoUrl, value); }
    }

    public class TripClassificationSelectionViewModel : SelectionListViewModel<SelectableItem>
    {
        protected override bool SingleChoice => true;
        public override string PageTitle => Resources.TripClassification;

        protected override async Task<IEnumerable<SelectableItem>> FetchAsync(bool refresh) =>
            Options(await Get<ITripService>().GetClassificationsAsync() ?? new List<TripClassification>(), c => c.Name, c => false);
    }
}

namespace TalsaTix.Fleet.Core.ViewModels
{
    /// <summary>Edits a trip's classification and comments on a copy of the trip; saving writes them to the server and the trip.</summary>
    public class EditTripViewModel : FormViewModel, IMvxViewModel<TripViewModel>
    {
        TripViewModel _original;
        bool _mapShown;
        IMvxCommand _classificationCommand;

        public void Prepare(TripViewModel trip)
        {
            _original = trip;
            // A JSON round trip gives a separate TripDto, so edits to Trip leave the original row
            // unchanged until a save succeeds.
            var copy = System.Text.Json.JsonSerializer.Deserialize<TripDto>(System.Text.Json.JsonSerializer.Serialize(trip.Dto));
            Trip = new TripViewModel(copy, trip.Favourite);
        }

        public TripViewModel Trip { get; private set; }
        public override string PageTitle => Resources.EditTripTitle;
        public string Comments
        {
            get => Trip.Comments;
            set
            {
                Trip.Dto.Comments = value;
                // Marks both the form and the copied trip as changed.
                IsDirty = Trip.IsDirty = true;
                RaisePropertyChanged();
            }
        }

        public IMvxCommand TripClassificationCommand => _classificationCommand ??= new MvxAsyncCommand(async () =>
        {
            // A null result, or a Value that is not a TripClassification, leaves the trip as it
            // was.
            var picked = await NavigationService.Navigate<TripClassificationSelectionViewModel, bool, SelectableItem>(true);
            if (picked?.Value is TripClassification classification)
            {
                Trip.Dto.ClassificationId = classification.Id;
                Trip.Dto.ClassificationName = classification.Name;
                IsDirty = Trip.IsDirty = true;
                // Raised on the copied trip, whose Classification is rebuilt from the two Dto
                // fields just set.
                await Trip.RaisePropertyChanged(nameof(TripViewModel.Classification));
            }
        });

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // The map opens only on the first appearance of this page, not each time it reappears,
            // and it is not awaited, so ViewAppeared returns at once.
            if (!_mapShown)
            {
                _mapShown = true;
                NavigationService.Navigate<MapViewModel, MapObject>(new MapObject(MapContentType.EditTrip, Trip.Favourite, Trip)).FireAndForget();
            }
        }

        protected override bool Validate() => true;

        protected override async Task SaveChangesAsync()
        {
            // Only the classification and comments are sent. The TripDto the server returns then
            // replaces the data in both the original row and the copy.
            var saved = await Get<ITripService>().UpdateTripAsync(Trip.Id, new TripUpdateRequest { ClassificationId = Trip.Dto.ClassificationId, Comments = Trip.Dto.Comments });
            _original.Update(saved);
            Trip.Update(saved);
            // Cleared after both updates, and the Trips message goes out last.
            Trip.IsDirty = false;
            Publish(DataChangedMessage.Trips);
        }
    }
}
