/*
 * Shows the user's notifications as a paged list and as a detail page for each notification.
 * NotificationsViewModel keeps every loaded page, unfiltered, in _loaded and shows only the rows
 * whose event type is among those chosen in Settings. Paging appends to _loaded and filters again,
 * while a reset clears it and loads the first page. NotificationViewModel wraps one
 * NotificationDto: it fills in a missing address and value from the event, marks itself read on
 * the server before the detail opens, and opens the related asset or the map. A
 * received-notification message triggers a reload, and edit mode shows the delete button and turns
 * taps into selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using TalsaTix.Fleet.Core.Extensions;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Data;
using TalsaTix.Fleet.Core.Messenger;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.ViewModels.Favourites;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Assets;
using TalsaTix.Fleet.Core.ViewModels.Maps;
using TalsaTix.Fleet.Core.ViewModels.NotificationRules;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities.Constants;
using TalsaTix.Fleet.Utilities.Resources;
using TalsaTix.Fleet.Utilities.Util;

namespace TalsaTix.Fleet.Core.ViewModels.Notifications
{
    /// <summary>A notification: a row of the list (selectable in edit mode) and the detail page.</summary>
    public class NotificationViewModel : BaseViewModel, IMvxViewModel<NotificationDto>
    {
        NotificationDto _dto;
        bool _selected, _isFetchingEvent, _eventFetched;
        IMvxCommand _showAsset, _showOnMap;

        /// <summary>
        /// Used for navigation, where Prepare then replaces the empty dto.
        /// </summary>
        public NotificationViewModel() : this(new NotificationDto()) { }
        public NotificationViewModel(NotificationDto dto) { _dto = dto; }

        public void Prepare(NotificationDto dto) => _dto = dto;
        public NotificationDto Dto => _dto;
        public override string PageTitle => EventName;
        public bool NotRead => !_dto.IsRead;
        public string EventName => _dto.EventName;
        public string EventTimeDisplay => FormatUtil.Time(_dto.EventTime, "g");
        /// <summary>
        /// ISO 8601 round-trip format ("o").
        /// </summary>
        public string EventTimeIsoDTStr => _dto.EventTime.ToString("o");
        public string EventValue => _dto.EventValue;
        /// <summary>Whether the event carries no value to show.</summary>
        public bool HideEventValues => string.IsNullOrEmpty(_dto.EventValue);
        public string Address => _dto.Address;
        public string PrimaryName => _dto.PrimaryName;
        public string SecondaryName => _dto.SecondaryName;
        public string OrgName => _dto.OrgName;
        public string ImageUrl => _dto.ImageUrl;
        /// <summary>
        /// Falls back to the default asset image when the dto names no asset type image.
        /// </summary>
        public string AssetDefaultImageName => _dto.AssetTypeImage ?? ImageNames.DefaultAsset;
        public string HaloDrawable => _dto.IsRead ? ImageNames.HaloRead : ImageNames.HaloUnread;
        public bool IsFetchingEvent { get => _isFetchingEvent; private set => SetProperty(ref _isFetchingEvent, value); }
        public bool Selected { get => _selected; set => SetProperty(ref _selected, value); }

        /// <summary>Completes the row with its event's address and value from the server (once).</summary>
        public async Task FetchEvent()
        {
            // Skips the fetch when it has already been tried, when there is no event id, or when
            // both fields are already present. The flag is set before the await, so a second call
            // made during the request returns early and a failed fetch is not retried.
            if (_eventFetched || _dto.EventId == 0 || (_dto.Address != null && _dto.EventValue != null))
                return;
            _eventFetched = true;
            IsFetchingEvent = true;
            try
            {
                var evt = await Get<ITripService>().GetEventAsync(_dto.EventId);
                // ??= fills only missing fields: with Address present and EventValue null, only
                // the value is taken from the event.
                _dto.Address ??= evt?.Address;
                _dto.EventValue ??= evt?.Value;
                await RaisePropertyChanged(nameof(Address));
                await RaisePropertyChanged(nameof(EventValue));
                await RaisePropertyChanged(nameof(HideEventValues));
            }
            catch (Exception e)
            {
                Utilities.ErrorHandler.HandleError(e, false);
            }
            finally
            {
                IsFetchingEvent = false;
            }
        }

        public async Task MarkReadAsync()
        {
            // Already read: no server call and no change to the count.
            if (_dto.IsRead)
                return;
            // Only a successful server call changes the local flag and the shared unread count.
            if (await RunAsync(() => Get<INotificationService>().MarkReadAsync(_dto.Id)))
            {
                _dto.IsRead = true;
                // Math.Max keeps the count from going below zero: a count of 0 stays 0.
                SharedContext.NotificationCount = Math.Max(0, SharedContext.NotificationCount - 1);
                await RaisePropertyChanged(nameof(NotRead));
                await RaisePropertyChanged(nameof(HaloDrawable));
            }
        }

        public override string ToString() => $"{EventName} {PrimaryName} {SecondaryName} {Address}";

        // The detail's actions: the asset the notification is about, and that asset on the map.
        public IMvxCommand ShowAssetCommand => _showAsset ??= new MvxAsyncCommand(() => WithAssetAsync(asset => NavigationService.Navigate<FavouriteDetailViewModel, FavouriteViewModel>(asset)));
        public IMvxCommand ShowOnMapCommand => _showOnMap ??= new MvxAsyncCommand(() => WithAssetAsync(asset => NavigationService.Navigate<MapViewModel, MapObject>(new MapObject(Fleet.Common.MapContentType.Favourite, asset))));

        async Task WithAssetAsync(Func<FavouriteViewModel, Task> open)
        {
            var assets = await Get<IFavouritesStore>().GetAsync(false);
            // Finds the asset by FavouriteId among the stored assets; when none matches, the
            // command does nothing.
            if (assets.FirstOrDefault(a => a.Id == _dto.FavouriteId) is Asset.Maps.FavouriteEntity asset)
                await open(new FavouriteViewModel(asset));
        }
    }

    /// <summary>
    /// The notifications tab: newest first, a page at a time, limited to the chosen event types and searchable;
    /// in edit mode rows are selected and deleted.
    /// </summary>
    public class NotificationsViewModel : ListViewModel<NotificationViewModel>
    {
        /// <summary>
        /// All pages loaded since the last reset, before filtering. Its count is the offset for the
        /// next page, and Items holds the filtered view.
        /// </summary>
        readonly List<NotificationViewModel> _loaded = new List<NotificationViewModel>();
        readonly MvxSubscriptionToken _received;
        /// <summary>
        /// _hasMore starts true and turns false after a short page.
        /// </summary>
        bool _editMode, _notificationReceived, _isListSet, _hasMore = true, _noAssets;
        IMvxCommand _clickable;

        public NotificationsViewModel()
        {
            AddAppBarButton(AppBarButtonType.Edit, AppBarButtonPosition.Right, 1, new MvxCommand(() => EditMode = !EditMode));
            // The delete button stays hidden until EditMode makes AppBarButtons[1] visible.
            AddAppBarButton(AppBarButtonType.Validate, AppBarButtonPosition.Right, 2, new MvxAsyncCommand(DeleteSelectedAsync)).IsVisible = false;
            _received = Messenger.Subscribe<NotificationReceivedMessage>(m => NotificationReceived = true);
        }

        public override string PageTitle => Resources.NotificationsTitle;
        public bool EditMode
        {
            get => _editMode;
            set
            {
                // SetProperty returns false when the value is unchanged, so setting the same mode
                // twice does nothing.
                if (!SetProperty(ref _editMode, value))
                    return;
                AppBarButtons[1].IsVisible = value;
                if (!value)
                    ClearSelections();
            }
        }
        public bool NotificationReceived
        {
            get => _notificationReceived;
            set
            {
                // Reloads only on a change from false to true. FetchAsync clears the field
                // directly, so the next message counts as a change again. The reload is not
                // awaited.
                if (SetProperty(ref _notificationReceived, value) && value)
                    LoadAsync(true).FireAndForget();
            }
        }
        public bool IsListSet { get => _isListSet; private set => SetProperty(ref _isListSet, value); }
        public string SelectedCountText => string.Format(Resources.SelectedCount, Items.Count(i => i.Selected));
        public bool ShouldShowNoNotificationsNoEventNotificationsView => !IsLoading && Items.Count == 0;
        public bool NoAssetsForOrgAndUserCanCreateAssets => _noAssets && SharedContext.CanWrite;
        public bool ShouldShowEventNotificationSubTitle => !NoAssetsForOrgAndUserCanCreateAssets;
        public string NoEventNotificationsTitle => Resources.NoNotificationsTitle;
        public string NoEventNotificationsSubTitle => NoAssetsForOrgAndUserCanCreateAssets ? Resources.AddVehicle : Resources.AddNotificationRule;
        public string NotificationsSubText3 => Resources.NotificationsExplained;
        public IMvxCommand ClickableTextImageCommand => _clickable ??= new MvxAsyncCommand(async () =>
        {
            if (!EnsureCanWrite())
                return;
            if (NoAssetsForOrgAndUserCanCreateAssets)
                await NavigationService.Navigate<CreateAssetViewModel>();
            else
                await NavigationService.Navigate<NotificationRuleViewModel, NotificationRuleDto>(new NotificationRuleDto());
        });

        /// <summary>Loads the first page again (reset) or the next page.</summary>
        public Task FetchNotifications(bool reset) => reset ? LoadAsync(true) : _hasMore && !IsLoading ? RunAsync(LoadPageAsync) : Task.CompletedTask;

        async Task LoadPageAsync()
        {
            // The offset is the number of rows already loaded, whatever the filter hides. A page
            // shorter than PageSize ends paging, and a full last page costs one more request,
            // which returns empty.
            var page = await Get<INotificationService>().GetNotificationsAsync(_loaded.Count, ApiConstants.PageSize) ?? new List<NotificationDto>();
            _hasMore = page.Count == ApiConstants.PageSize;
            _loaded.AddRange(page.Select(n => new NotificationViewModel(n)));
            FilterNotificationsList();
        }

        protected override async Task<IEnumerable<NotificationViewModel>> FetchAsync(bool refresh)
        {
            // A reset starts again from offset 0, and clearing the field lets the next received
            // message trigger a reload.
            _loaded.Clear();
            _notificationReceived = false;
            // An empty asset list drives the no-assets prompt.
            _noAssets = (await Get<IFavouritesStore>().GetAsync(false)).Count == 0;
            await LoadPageAsync();
            await Get<Managers.IAuthenticationManager>().RefreshAccountAsync();
            return Filtered();
        }

        IEnumerable<NotificationViewModel> Filtered()
        {
            // An empty selection in Settings shows every event type.
            var events = Settings.SelectedEventIds;
            return _loaded.Where(n => events.Count == 0 || events.Contains(n.Dto.EventTypeId));
        }

        public void FilterNotificationsList() => SetItems(Filtered());

        protected override void OnFiltered()
        {
            // Set and cleared at once, so each filtering raises two changes of IsListSet.
            IsListSet = true;
            IsListSet = false;
            RaisePropertyChanged(nameof(ShouldShowNoNotificationsNoEventNotificationsView));
            RaisePropertyChanged(nameof(NoAssetsForOrgAndUserCanCreateAssets));
            RaisePropertyChanged(nameof(NoEventNotificationsSubTitle));
        }

        public void ClearSelections()
        {
            foreach (var item in Items)
                item.Selected = false;
            RaisePropertyChanged(nameof(SelectedCountText));
        }

        /// <summary>
        /// In edit mode a tap only toggles selection and updates the count; otherwise the row is
        /// marked read before its detail opens.
        /// </summary>
        protected override async Task OnSelectedAsync(NotificationViewModel item)
        {
            if (EditMode)
            {
                item.Selected = !item.Selected;
                await RaisePropertyChanged(nameof(SelectedCountText));
                return;
            }
            await item.MarkReadAsync();
            await NavigationService.Navigate(item);
        }

        async Task DeleteSelectedAsync()
        {
            var selected = Items.Where(i => i.Selected).ToList();
            // Does nothing without a selection or without confirmation.
            if (selected.Count == 0 || !await UserInteraction.ConfirmAsync(string.Format(Resources.DeleteNotificationsConfirm, selected.Count), Resources.Delete, Resources.Yes, Resources.No))
                return;
            if (await RunAsync(() => Get<INotificationService>().DeleteAsync(selected.Select(s => s.Dto.Id))))
            {
                // Removes the deleted rows from the loaded pages by reference and filters again
                // without a reload; leaving edit mode clears the remaining selections.
                _loaded.RemoveAll(selected.Contains);
                EditMode = false;
                FilterNotificationsList();
            }
        }
    }
}
