/*
 * Builds the notification-rule screens: a list of rules, an editor for one rule, and pickers that
 * hand back a list of chosen ids. RuleLookups loads asset, driver and event names by id. The list
 * loads them once and shares them with every row it builds from the server's rules, while an
 * editor opened by navigation loads its own in Initialize. The editor changes its
 * NotificationRuleDto in place, marks the form dirty and raises every property on each change.
 * Checked location event types live in a separate set that is kept in step with the dto's
 * LocationIds map and MovementBetween flag. Saving validates, sends the dto to the service, adopts
 * the returned dto and publishes a rules-changed message that refreshes the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Data;
using TalsaTix.Fleet.Core.Messenger;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.Validation;
using TalsaTix.Fleet.Core.ViewModels.Asset.Maps;
using TalsaTix.Fleet.Core.ViewModels.DirtyCheckModels;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Assets;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.WebApi.Shared.Dto.Common;
using static TalsaTix.Mobile.Core.WebApi.Shared.Enums.CoreEnums;

namespace TalsaTix.Fleet.Core.ViewModels.NotificationRules
{
    /// <summary>What the rules list and editor know of the fleet: names of assets, drivers, events and locations by id.</summary>
    public class RuleLookups
    {
        /// <summary>
        /// Keyed by entity id; ToDictionary in LoadAsync throws if the store returns the same id
        /// twice.
        /// </summary>
        public Dictionary<long, FavouriteEntity> Assets { get; private set; } = new Dictionary<long, FavouriteEntity>();
        public Dictionary<long, FavouriteEntity> Drivers { get; private set; } = new Dictionary<long, FavouriteEntity>();
        /// <summary>
        /// Only server event types are named here; titles of location event types come from
        /// LocationTitle instead.
        /// </summary>
        public Dictionary<long, string> Events { get; private set; } = new Dictionary<long, string>();

        public static async Task<RuleLookups> LoadAsync()
        {
            var store = MvvmCross.Mvx.IoCProvider.Resolve<IFavouritesStore>();
            // A null event list from the service becomes an empty list, which leaves Events as an
            // empty map.
            var events = await MvvmCross.Mvx.IoCProvider.Resolve<INotificationRuleService>().GetEventTypesAsync() ?? new List<IdNameDto>();
            return new RuleLookups
            {
                Assets = (await store.GetAsync(false)).ToDictionary(a => a.Id),
                Drivers = (await store.GetAsync(true)).ToDictionary(d => d.Id),
                Events = events.ToDictionary(e => e.Id, e => e.Name)
            };
        }
    }

    /// <summary>A notification rule: a row of the rules list, and the editor of its name, assets/drivers, events, locations and times.</summary>
    public class NotificationRuleViewModel : FormViewModel, IMvxViewModel<NotificationRuleDto>
    {
        public class Rule
        {
            public ServerSideEventType Type { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// The five location event types that each carry their own list of location ids;
        /// MovementBetween is checked like them but has no list and is stored as a boolean on the
        /// dto.
        /// </summary>
        static readonly ServerSideEventType[] LocationTypes = { ServerSideEventType.EnterLocation, ServerSideEventType.ExitLocation, ServerSideEventType.StartLocation, ServerSideEventType.StopLocation, ServerSideEventType.DurationAtLocation };
        /// <summary>
        /// Edited in place by every setter and command, and replaced by SetDto on Prepare and after
        /// a save.
        /// </summary>
        NotificationRuleDto _dto = new NotificationRuleDto();
        RuleLookups _lookups = new RuleLookups();
        bool _selected;
        /// <summary>
        /// Checked location types, MovementBetween included. A type can be checked before it has
        /// any ids, which Validate then reports as LocationRequired; unchecking a type drops its
        /// ids.
        /// </summary>
        readonly HashSet<ServerSideEventType> _locationChecks = new HashSet<ServerSideEventType>();
        IMvxCommand _assets, _drivers, _events, _locationCheck, _dayCheck;
        /// <summary>
        /// One command per location type, created on first request and then reused.
        /// </summary>
        readonly Dictionary<ServerSideEventType, IMvxCommand> _locationCommands = new Dictionary<ServerSideEventType, IMvxCommand>();

        public NotificationRuleViewModel() { }
        /// <summary>
        /// Used by the list, so each row shares the list's lookups instead of loading its own.
        /// </summary>
        public NotificationRuleViewModel(NotificationRuleDto dto, RuleLookups lookups)
        {
            SetDto(dto);
            _lookups = lookups;
        }

        /// <summary>
        /// A null parameter opens a new rule with Id 0, which PageTitle shows as a new rule.
        /// </summary>
        public void Prepare(NotificationRuleDto dto) => SetDto(dto ?? new NotificationRuleDto());

        /// <summary>
        /// Rebuilds the checked set from the dto: each key of LocationIds is checked, plus
        /// MovementBetween when its flag is set. For example, LocationIds {EnterLocation: [4, 9]}
        /// with MovementBetween true gives {EnterLocation, MovementBetween}.
        /// </summary>
        void SetDto(NotificationRuleDto dto)
        {
            _dto = dto;
            _locationChecks.Clear();
            _locationChecks.UnionWith(dto.LocationIds.Keys);
            if (dto.MovementBetween)
                _locationChecks.Add(ServerSideEventType.MovementBetween);
        }

        public NotificationRuleDto Dto => _dto;
        public override string PageTitle => _dto.Id == 0 ? Resources.NewNotificationRule : Resources.EditNotificationRule;
        /// <summary>
        /// Loads the lookups, then raises every property so that texts built from names are
        /// refreshed.
        /// </summary>
        public override Task Initialize() => RunAsync(async () =>
        {
            _lookups = await RuleLookups.LoadAsync();
            await RaiseAllPropertiesChanged();
        });

        // The list row.
        public bool Selected { get => _selected; set => SetProperty(ref _selected, value); }
        /// <summary>
        /// Server event names come first, in dto order, and ids missing from the lookups are
        /// dropped. Titles of checked location types follow, in the set's unspecified order. For
        /// example, EventIds [3, 7] with only 3 known as "Speeding", plus ExitLocation checked,
        /// gives "Speeding, " followed by the LocationExit title.
        /// </summary>
        public string EventsTextString => string.Join(", ", _dto.EventIds.Select(id => _lookups.Events.TryGetValue(id, out var n) ? n : null).Concat(_locationChecks.Select(LocationTitle)).Where(n => n != null));
        /// <summary>
        /// True only when assets and drivers together number exactly one.
        /// </summary>
        public bool ShouldShowSingleView => _dto.AssetIds.Count + _dto.DriverIds.Count == 1;
        /// <summary>
        /// Prefers the single asset when there is exactly one asset id, otherwise the single
        /// driver. It is null when neither count is one or when the id is not in the lookups.
        /// </summary>
        FavouriteEntity Single => _dto.AssetIds.Count == 1 ? Find(_lookups.Assets, _dto.AssetIds[0]) : _dto.DriverIds.Count == 1 ? Find(_lookups.Drivers, _dto.DriverIds[0]) : null;
        static FavouriteEntity Find(Dictionary<long, FavouriteEntity> map, long id) => map.TryGetValue(id, out var e) ? e : null;
        /// <summary>
        /// The asset type's image name is used only when there is no image URL, so at most one of
        /// the pair is set; a null entity gives (null, null).
        /// </summary>
        static (string imageName, string imageUrl) Image(FavouriteEntity e) => (e?.ImageUrl == null ? e?.AssetType?.Image : null, e?.ImageUrl);
        public (string imageName, string imageUrl) SingleViewImageUrl => Image(Single);
        public string SingleViewText => Single?.Name;
        public bool ShouldShowSingleViewStackImage => false;
        /// <summary>
        /// Uses only the first asset id; if that id is not in the lookups, the pair is (null, null)
        /// even when later assets are known.
        /// </summary>
        public (string imageName, string imageUrl) AssetImageUrl => Image(_dto.AssetIds.Select(id => Find(_lookups.Assets, id)).FirstOrDefault());
        public bool ShouldShowAssetStackImage => _dto.AssetIds.Count > 1;
        public string NotificationRuleAssetCount => _dto.AssetIds.Count.ToString();
        /// <summary>
        /// Unlike the asset image, this skips unknown drivers and drivers without a URL and takes
        /// the first URL found.
        /// </summary>
        public string DriverImageUrl => _dto.DriverIds.Select(id => Find(_lookups.Drivers, id)?.ImageUrl).FirstOrDefault(u => u != null);
        public bool ShouldShowDriverStackImage => _dto.DriverIds.Count > 1;
        public string NotificationRuleDriverCount => _dto.DriverIds.Count.ToString();

        // The editor.
        public string NotificationName { get => _dto.Name; set { _dto.Name = value; MarkChanged(); } }
        /// <summary>
        /// Falls back to the signed-in account's full name when the rule has no recipient.
        /// </summary>
        public string RecipientName => _dto.Recipient ?? SharedContext.Account?.FullName;
        public string NamePlaceholder => Resources.NotificationNamePlaceholder;
        public string SelectAssetsText => SharedContext.IsLight ? Resources.SelectionVehicles : Resources.SelectionAssets;
        public string SelectAssetsOrVehiclesPlaceHolder => SharedContext.IsLight ? Resources.SelectVehicles : Resources.SelectAssets;
        public string SelectedAssetsCountText => string.Format(Resources.SelectedCount, _dto.AssetIds.Count);
        public string SelectedDriversCountText => string.Format(Resources.SelectedCount, _dto.DriverIds.Count);
        public string SelectedEventsCountText => string.Format(Resources.SelectedCount, _dto.EventIds.Count);
        /// <summary>
        /// The getter lambda reads _dto when the command runs, not when it is created, so the
        /// cached command still follows the dto after SetDto replaces it.
        /// </summary>
        public IMvxCommand SelectAssetsCommand => _assets ??= PickIds<NotificationAssetSelectionViewModel>(() => _dto.AssetIds, ids => _dto.AssetIds = ids);
        public IMvxCommand SelectDriversCommand => _drivers ??= PickIds<NotificationDriverSelectionViewModel>(() => _dto.DriverIds, ids => _dto.DriverIds = ids);
        public IMvxCommand SelectEventsCommand => _events ??= PickIds<NotificationEventSelectionViewModel>(() => _dto.EventIds, ids => _dto.EventIds = ids);

        /// <summary>
        /// An absent type yields a new empty list that is not stored in the dto, so its count reads
        /// as 0.
        /// </summary>
        List<long> LocationIds(ServerSideEventType type) => _dto.LocationIds.TryGetValue(type, out var ids) ? ids : new List<long>();
        bool Checked(ServerSideEventType type) => _locationChecks.Contains(type);
        string LocationsText(ServerSideEventType type) => string.Format(Resources.LocationsCount, LocationIds(type).Count);
        /// <summary>
        /// The picker opens with the type's current ids, and a non-null result replaces that type's
        /// list. This adds the key to LocationIds without touching the checked set; SetDto later
        /// treats every key as checked.
        /// </summary>
        IMvxCommand LocationCommand(ServerSideEventType type) => _locationCommands.TryGetValue(type, out var c) ? c : _locationCommands[type] =
            new MvxAsyncCommand(async () =>
            {
                var ids = await NavigationService.Navigate<NotificationLocationSelectionViewModel, List<long>, List<long>>(LocationIds(type));
                if (ids != null)
                {
                    _dto.LocationIds[type] = ids;
                    MarkChanged();
                }
            });

        public bool LocationEntrySelected => Checked(ServerSideEventType.EnterLocation);
        public bool LocationExitSelected => Checked(ServerSideEventType.ExitLocation);
        public bool LocationStartSelected => Checked(ServerSideEventType.StartLocation);
        public bool LocationStoppedSelected => Checked(ServerSideEventType.StopLocation);
        public bool DurationAtLocationSelected => Checked(ServerSideEventType.DurationAtLocation);
        public bool MovementBetweenSelected => Checked(ServerSideEventType.MovementBetween);
        public string LocationEntrySelectionText => Resources.SelectLocations;
        public string LocationExitSelectionText => Resources.SelectLocations;
        public string LocationStartSelectionText => Resources.SelectLocations;
        public string LocationStoppedSelectionText => Resources.SelectLocations;
        public string DurationAtLocationSelectionText => Resources.SelectLocations;
        public string SelectedEntryLocationsDisplayText => LocationsText(ServerSideEventType.EnterLocation);
        public string SelectedExitLocationsDisplayText => LocationsText(ServerSideEventType.ExitLocation);
        public string SelectedStartLocationsDisplayText => LocationsText(ServerSideEventType.StartLocation);
        public string SelectedStopLocationsDisplayText => LocationsText(ServerSideEventType.StopLocation);
        public string SelectedDurationAtLocationsDisplayText => LocationsText(ServerSideEventType.DurationAtLocation);
        public IMvxCommand SelectEntryLocationsCommand => LocationCommand(ServerSideEventType.EnterLocation);
        public IMvxCommand SelectExitLocationsCommand => LocationCommand(ServerSideEventType.ExitLocation);
        public IMvxCommand SelectStartLocationsCommand => LocationCommand(ServerSideEventType.StartLocation);
        public IMvxCommand SelectStopLocationsCommand => LocationCommand(ServerSideEventType.StopLocation);
        public IMvxCommand SelectDurationAtLocationsCommand => LocationCommand(ServerSideEventType.DurationAtLocation);
        /// <summary>
        /// Text that does not parse as an integer, including empty text, stores null. Validate
        /// rejects both null and 0 while DurationAtLocation is checked: "15" passes, while "abc"
        /// and "0" fail.
        /// </summary>
        public string DurationAtLocationInMinutes { get => _dto.DurationAtLocationMinutes?.ToString(); set { _dto.DurationAtLocationMinutes = int.TryParse(value, out var m) ? m : (int?)null; MarkChanged(); } }

        /// <summary>
        /// Toggles the type: Remove returns false when the type was absent, so it is added instead.
        /// Unchecking drops that type's location ids. The MovementBetween flag is copied from the
        /// set on every toggle, so the dto always matches the checkbox.
        /// </summary>
        public IMvxCommand LocationsCheckBoxCommand => _locationCheck ??= new MvxCommand<ServerSideEventType>(type =>
        {
            if (!_locationChecks.Remove(type))
                _locationChecks.Add(type);
            if (!Checked(type))
                _dto.LocationIds.Remove(type);
            _dto.MovementBetween = MovementBetweenSelected;
            MarkChanged();
        });

        /// <summary>
        /// Only the time of day is kept; the date and offset of the picked value are discarded.
        /// </summary>
        public DateTimeOffset? FromTime { get => Time(_dto.FromTime); set { _dto.FromTime = value?.TimeOfDay; MarkChanged(); } }
        public DateTimeOffset? ToTime { get => Time(_dto.ToTime); set { _dto.ToTime = value?.TimeOfDay; MarkChanged(); } }
        /// <summary>
        /// Rebuilds a value on 0001-01-01 UTC from hours and minutes only, so seconds are dropped.
        /// </summary>
        static DateTimeOffset? Time(TimeSpan? time) => time is TimeSpan t ? new DateTimeOffset(1, 1, 1, t.Hours, t.Minutes, 0, TimeSpan.Zero) : (DateTimeOffset?)null;
        bool Day(DaysOfTheWeek day) => _dto.Days.Contains(day);
        public bool MondaySelected => Day(DaysOfTheWeek.Monday);
        public bool TuesdaySelected => Day(DaysOfTheWeek.Tuesday);
        public bool WednesdaySelected => Day(DaysOfTheWeek.Wednesday);
        public bool ThursdaySelected => Day(DaysOfTheWeek.Thursday);
        public bool FridaySelected => Day(DaysOfTheWeek.Friday);
        public bool SaturdaySelected => Day(DaysOfTheWeek.Saturday);
        public bool SundaySelected => Day(DaysOfTheWeek.Sunday);
        /// <summary>
        /// Toggles the day in the same way as the location checkboxes: remove it if present,
        /// otherwise add it.
        /// </summary>
        public IMvxCommand DaysOfTheWeekCheckBoxCommand => _dayCheck ??= new MvxCommand<DaysOfTheWeek>(day =>
        {
            if (!_dto.Days.Remove(day))
                _dto.Days.Add(day);
            MarkChanged();
        });

        /// <summary>
        /// Checking a location type, or MovementBetween alone, counts as an event selection.
        /// </summary>
        public bool IsEventSelectionInvalid => _dto.EventIds.Count == 0 && _locationChecks.Count == 0;
        /// <summary>
        /// Movement between locations needs at least one day.
        /// </summary>
        public bool IsMovementBetweenSelectionInvalid => MovementBetweenSelected && _dto.Days.Count == 0;
        public bool IsAssetsAndDriversSelectionValid => _dto.AssetIds.Count + _dto.DriverIds.Count > 0;

        /// <summary>
        /// The default arm covers MovementBetween and any type not listed above.
        /// </summary>
        static string LocationTitle(ServerSideEventType type) => type switch
        {
            ServerSideEventType.EnterLocation => Resources.LocationEntry,
            ServerSideEventType.ExitLocation => Resources.LocationExit,
            ServerSideEventType.StartLocation => Resources.LocationStart,
            ServerSideEventType.StopLocation => Resources.LocationStopped,
            ServerSideEventType.DurationAtLocation => Resources.DurationAtLocation,
            _ => Resources.MovementBetween
        };

        /// <summary>
        /// Many texts and flags read the same dto fields, so every change raises all properties,
        /// not only the one edited.
        /// </summary>
        void MarkChanged()
        {
            IsDirty = true;
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Opens the picker with the current ids and awaits its result. A null result leaves the
        /// rule and the dirty flag unchanged.
        /// </summary>
        IMvxCommand PickIds<TPicker>(Func<List<long>> current, Action<List<long>> apply) where TPicker : IMvxViewModel<List<long>, List<long>> =>
            new MvxAsyncCommand(async () =>
            {
                var ids = await NavigationService.Navigate<TPicker, List<long>, List<long>>(current());
                if (ids != null)
                {
                    apply(ids);
                    MarkChanged();
                }
            });

        protected override bool Validate()
        {
            // "AssetIds" and "EventIds" are field keys for error display, not property names of
            // this class.
            var checks = new List<Validation.Rule>
            {
                new Validation.Rule(nameof(NotificationName), !string.IsNullOrWhiteSpace(_dto.Name), Resources.FieldRequired),
                new Validation.Rule("AssetIds", IsAssetsAndDriversSelectionValid, Resources.AssetsOrDriversRequired),
                new Validation.Rule("EventIds", !IsEventSelectionInvalid, Resources.EventSelectionRequired),
                new Validation.Rule(nameof(DurationAtLocationInMinutes), !DurationAtLocationSelected || _dto.DurationAtLocationMinutes > 0, Resources.NumberInvalid)
            };
            // Each checked location type needs at least one location; unchecked types always pass.
            foreach (var (type, field) in new[] { (ServerSideEventType.EnterLocation, nameof(LocationEntrySelected)), (ServerSideEventType.ExitLocation, nameof(LocationExitSelected)),
                (ServerSideEventType.StartLocation, nameof(LocationStartSelected)), (ServerSideEventType.StopLocation, nameof(LocationStoppedSelected)), (ServerSideEventType.DurationAtLocation, nameof(DurationAtLocationSelected)) })
                checks.Add(new Validation.Rule(field, !Checked(type) || LocationIds(type).Count > 0, Resources.LocationRequired));
            // The movement-between check is not a Validation.Rule and has no field error; it is
            // shown through IsMovementBetweenSelectionInvalid, raised below.
            var valid = Validate(checks.ToArray()) && !IsMovementBetweenSelectionInvalid;
            // Not all properties: raising AppBarButtons while the save runs leaves its button disabled.
            foreach (var name in new[] { nameof(IsEventSelectionInvalid), nameof(IsMovementBetweenSelectionInvalid), nameof(IsAssetsAndDriversSelectionValid) })
                RaisePropertyChanged(name);
            return valid;
        }

        protected override async Task SaveChangesAsync()
        {
            // Adopts the dto the server returns, which gives a new rule its Id and rebuilds the
            // checked set.
            SetDto(await Get<INotificationRuleService>().SaveRuleAsync(_dto));
            // The rules list subscribes to this message and refreshes.
            Publish(DataChangedMessage.Rules);
            Constants.Analytics.AnalyticsEvents.Track(Constants.Analytics.AnalyticsEvents.RuleSaved);
            UserInteraction.ToastAlert(Resources.SavedMessage);
        }
    }

    /// <summary>The notification rules: searchable; tap to edit, or in delete mode to choose rules to delete.</summary>
    public class NotificationRulesViewModel : ListViewModel<NotificationRuleViewModel>
    {
        /// <summary>
        /// Held in a field so the messenger subscription lasts as long as this view model.
        /// </summary>
        readonly MvxSubscriptionToken _changes;
        bool _noAssets;
        IMvxCommand _editRule, _clickable;

        public NotificationRulesViewModel()
        {
            // Delete mode is stored in SharedContext rather than on this page, which is why
            // ViewDestroy clears it.
            AddAppBarButton(AppBarButtonType.Edit, AppBarButtonPosition.Right, 1, new MvxCommand(() => SetDeleteMode(!SharedContext.IsDeleteMode)));
            // Adds a rule outside delete mode and deletes the chosen rules inside it;
            // SetDeleteMode changes the type of AppBarButtons[1] to match.
            AddAppBarButton(AppBarButtonType.Submit, AppBarButtonPosition.Right, 2, new MvxAsyncCommand(AddOrDeleteAsync));
            _changes = Messenger.Subscribe<DataChangedMessage>(m => { if (m.Area == DataChangedMessage.Rules) RefreshCommand.Execute(); });
        }

        public override string PageTitle => Resources.NotificationRules;
        public string FilterBoxPlaceHolder => Resources.Search;
        /// <summary>
        /// In delete mode a tap only toggles the row's selection; otherwise it opens the editor
        /// with the row's dto.
        /// </summary>
        public IMvxCommand EditRuleCommand => _editRule ??= new MvxAsyncCommand<NotificationRuleViewModel>(async rule =>
        {
            if (SharedContext.IsDeleteMode)
                rule.Selected = !rule.Selected;
            else
                await NavigationService.Navigate<NotificationRuleViewModel, NotificationRuleDto>(rule.Dto);
        });
        /// <summary>
        /// Offers to create an asset only when the organisation has no assets and the user may
        /// write.
        /// </summary>
        public bool NoAssetsForOrgAndUserCanCreateAssets => _noAssets && SharedContext.CanWrite;
        public bool ShouldShowNoNotificationsNoEventNotificationsView => !IsLoading && Items.Count == 0;
        public string NoEventNotificationsTitle => Resources.NoNotificationRules;
        public string NoEventNotificationsSubTitle => NoAssetsForOrgAndUserCanCreateAssets ? Resources.AddVehicle : Resources.AddNotificationRule;
        public string TrackAssetsSubTitle => Resources.NotificationsExplained;
        public IMvxCommand ClickableTextImageCommand => _clickable ??= new MvxAsyncCommand(async () =>
        {
            if (EnsureCanWrite())
            {
                if (NoAssetsForOrgAndUserCanCreateAssets)
                    await NavigationService.Navigate<CreateAssetViewModel>();
                else
                    await NavigationService.Navigate<NotificationRuleViewModel, NotificationRuleDto>(new NotificationRuleDto());
            }
        });

        /// <summary>
        /// Loads the lookups once per fetch and shares them across all rows. An empty asset map
        /// drives the no-assets prompt, and a null rule list counts as empty.
        /// </summary>
        protected override async Task<IEnumerable<NotificationRuleViewModel>> FetchAsync(bool refresh)
        {
            var lookups = await RuleLookups.LoadAsync();
            _noAssets = lookups.Assets.Count == 0;
            return (await Get<INotificationRuleService>().GetRulesAsync() ?? new List<NotificationRuleDto>()).Select(r => new NotificationRuleViewModel(r, lookups));
        }

        /// <summary>
        /// Case-insensitive match on the name and the event text joined by a space; an empty search
        /// matches every rule, because IndexOf of an empty string is 0.
        /// </summary>
        protected override bool Matches(NotificationRuleViewModel item, string search) =>
            (item.NotificationName + " " + item.EventsTextString).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0;

        protected override void OnFiltered()
        {
            RaisePropertyChanged(nameof(ShouldShowNoNotificationsNoEventNotificationsView));
            RaisePropertyChanged(nameof(NoEventNotificationsSubTitle));
        }

        /// <summary>
        /// Selections are cleared both on entering and on leaving delete mode.
        /// </summary>
        void SetDeleteMode(bool on)
        {
            SharedContext.IsDeleteMode = on;
            AppBarButtons[1].Type = on ? AppBarButtonType.Validate : AppBarButtonType.Submit;
            foreach (var rule in Items)
                rule.Selected = false;
        }

        /// <summary>
        /// Deletion needs at least one chosen rule, a confirmation and a successful RunAsync. Only
        /// then does the page leave delete mode and reload; with nothing chosen it stays in delete
        /// mode.
        /// </summary>
        async Task AddOrDeleteAsync()
        {
            if (!EnsureCanWrite())
                return;
            if (!SharedContext.IsDeleteMode)
            {
                await NavigationService.Navigate<NotificationRuleViewModel, NotificationRuleDto>(new NotificationRuleDto());
                return;
            }
            var chosen = Items.Where(r => r.Selected).ToList();
            if (chosen.Count > 0 && await UserInteraction.ConfirmAsync(string.Format(Resources.DeleteRulesConfirm, chosen.Count), Resources.Delete, Resources.Yes, Resources.No)
                && await RunAsync(() => Get<INotificationRuleService>().DeleteRulesAsync(chosen.Select(r => r.Dto.Id))))
            {
                SetDeleteMode(false);
                await LoadAsync(true);
            }
        }

        /// <summary>
        /// Back while in delete mode leaves delete mode instead of closing the page.
        /// </summary>
        protected override Task CloseAsync()
        {
            if (!SharedContext.IsDeleteMode)
                return base.CloseAsync();
            SetDeleteMode(false);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Clears the shared flag so that it does not stay set after this page is gone.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            SharedContext.IsDeleteMode = false;
            base.ViewDestroy(viewFinishing);
        }
    }

    /// <summary>Chooses a set of ids (assets, drivers, events or locations) for a rule; Save hands the set back.</summary>
    public abstract class IdPickerViewModel<TItem> : SelectionListViewModel<TItem>, IMvxViewModel<List<long>, List<long>> where TItem : SelectableItem
    {
        /// <summary>
        /// The ids passed in by the caller. Every fetch, a refresh included, resets the selection
        /// to this list.
        /// </summary>
        List<long> _initial = new List<long>();
        IMvxCommand _done;

        /// <summary>
        /// The Save button runs DoneCommand, which closes the picker with the selected ids as its
        /// result.
        /// </summary>
        protected IdPickerViewModel() => AddAppBarButton(AppBarButtonType.Save, AppBarButtonPosition.Right, 1, DoneCommand);

        public void Prepare(List<long> ids) => _initial = ids ?? new List<long>();
        public IMvxCommand SelectedCommand => SelectCommand;
        /// <summary>
        /// The result is a new list of the ids of the selected items; an empty selection returns an
        /// empty list, not null.
        /// </summary>
        public IMvxCommand DoneCommand => _done ??= new MvxAsyncCommand(() => NavigationService.Close<List<long>>(this, Selected.Select(i => i.Id).ToList()));
        protected abstract Task<IEnumerable<TItem>> FetchItemsAsync(bool refresh);

        /// <summary>
        /// Marks an item selected exactly when its id was in the initial list.
        /// </summary>
        protected override async Task<IEnumerable<TItem>> FetchAsync(bool refresh)
        {
            var items = (await FetchItemsAsync(refresh)).ToList();
            foreach (var item in items)
                item.IsSelected = _initial.Contains(item.Id);
            return items;
        }
    }

    public class NotificationAssetSelectionViewModel : IdPickerViewModel<AssetViewModel>
    {
        public override string PageTitle => Resources.SelectionAssets;
        public Task FetchAssets(bool refresh) => LoadAsync(refresh);
        /// <summary>
        /// Assets come from the favourites store, with the refresh flag passed through.
        /// </summary>
        protected override async Task<IEnumerable<AssetViewModel>> FetchItemsAsync(bool refresh) => (await Get<IFavouritesStore>().GetAsync(false, refresh)).Select(e => new AssetViewModel(e));
    }

    public class NotificationDriverSelectionViewModel : IdPickerViewModel<DriverViewModel>
    {
        public override string PageTitle => Resources.SelectionDrivers;
        public Task FetchDrivers(bool refresh) => LoadAsync(refresh);
        protected override async Task<IEnumerable<DriverViewModel>> FetchItemsAsync(bool refresh) => (await Get<IFavouritesStore>().GetAsync(true, refresh)).Select(e => new DriverViewModel(e));
    }

    public class NotificationEventSelectionViewModel : IdPickerViewModel<SelectableItem>
    {
        public override string PageTitle => Resources.Events;
        /// <summary>
        /// A null event list from the service gives an empty picker.
        /// </summary>
        protected override async Task<IEnumerable<SelectableItem>> FetchItemsAsync(bool refresh) =>
            (await Get<INotificationRuleService>().GetEventTypesAsync() ?? new List<IdNameDto>()).Select(e => new SelectableItem { Id = e.Id, Name = e.Name });
    }

    public class NotificationLocationSelectionViewModel : IdPickerViewModel<Data.Locations.LocationItem>
    {
        public override string PageTitle => Resources.Locations;
        /// <summary>
        /// A null location list gives an empty picker; each location keeps its latitude and
        /// longitude as a Coordinate.
        /// </summary>
        protected override async Task<IEnumerable<Data.Locations.LocationItem>> FetchItemsAsync(bool refresh) =>
            (await Get<INotificationRuleService>().GetLocationsAsync() ?? new List<LocationDto>()).Select(l => new Data.Locations.LocationItem { Id = l.Id, Name = l.Name, Coordinate = new Coordinate(l.Latitude, l.Longitude) });
    }
}
