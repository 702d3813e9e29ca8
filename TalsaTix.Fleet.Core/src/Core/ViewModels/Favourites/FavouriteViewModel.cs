/*
 * Wraps one favourite entity for lists and the map: the entity's fields pass straight through, and
 * a cached last position supplies address, speed, heading and status. FetchPosition asks the asset
 * service for the position unless a recent one is held. SetPosition stores it, moves the pin and
 * raises every property at once. Commands for following, trails and notification rules hand off to
 * the parent map or to navigation, and the pin label and the list's search text are built from the
 * entity's fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.ViewModels.Asset.Maps;
using TalsaTix.Fleet.Core.ViewModels.Maps;
using TalsaTix.Fleet.Core.ViewModels.NotificationRules;
using TalsaTix.Fleet.Data.Equipments.Responses;
using TalsaTix.Fleet.Data.Settings;
using TalsaTix.Fleet.Utilities.Resources;
using TalsaTix.Fleet.Utilities.Util;

namespace TalsaTix.Fleet.Core.ViewModels.Favourites
{
    /// <summary>An asset or driver with its last known position, shown in the fleet list and as a map pin.</summary>
    public class FavouriteViewModel : MapAnnotationViewModel
    {
        /// <summary>
        /// The last position from the server and when it was stored, in UTC; both are set only in
        /// SetPosition.
        /// </summary>
        PositionDto _position;
        DateTime _fetchedAt;
        bool _positionNotAvailable, _isFollowed, _isTrailActive;
        IMvxCommand _notificationCommand, _toggleTrailCommand, _followCommand;

        public FavouriteViewModel(FavouriteEntity entity, MapViewModel parent = null)
        {
            Entity = entity;
            ParentMapViewModel = parent;
        }

        /// <summary>
        /// Resolved on each use, so a changed refresh rate, unit or label choice applies on the
        /// next read.
        /// </summary>
        static IUserSettings Settings => Mvx.IoCProvider.Resolve<IUserSettings>();
        public FavouriteEntity Entity { get; }
        public FavouriteViewModel Instance => this;
        public long FavouriteId => Entity.Id;
        public bool IsDriver => Entity.IsDriver;
        public string Name => Entity.Name;
        public string Description => Entity.Description;
        public string Icon => Entity.Icon;
        public string IconColor => Entity.IconColor;
        public string ImageUrl => Entity.ImageUrl;
        public AssetTypeResponse AssetType => Entity.AssetType;
        public long SubscriptionId => Entity.SubscriptionId;
        public string SubscriptionName => Entity.SubscriptionName;
        public string AssociatedName => Entity.AssociatedName;
        public bool IsTabsBeacon => Entity.IsTabsBeacon;

        public PositionDto Position => _position;
        public bool HasPosition => _position != null;
        public bool PositionNotAvailable { get => _positionNotAvailable; private set => SetProperty(ref _positionNotAvailable, value); }
        public string Address => _position?.Address;
        public string LastSeen => FormatUtil.Time(_position?.Timestamp, "g");
        public bool IsLastSeenVisible => _position?.Timestamp != null;
        public string MaxSpeed => _position == null ? null : FormatUtil.Speed(_position.MaxSpeed, Settings.MeasurementUnit);
        public string Direction => _position == null ? null : FormatUtil.Heading(_position.Heading);
        public int HeadingDegrees => _position?.Heading ?? 0;
        public string IgnitionStatus => _position?.IgnitionStatus;
        /// <summary>
        /// With no position the status reads as the name of the Unknown member.
        /// </summary>
        public string MovementStatus => _position?.MovementStatus ?? nameof(MovingStatus.Unknown);
        public bool IsMbsPosition => _position?.IsMbsPosition ?? false;

        public bool IsFollowed { get => _isFollowed; set { if (SetProperty(ref _isFollowed, value)) RaisePropertyChanged(nameof(FollowDrawable)); } }
        public string FollowDrawable => IsFollowed ? ImageNames.Followed : ImageNames.Follow;
        public bool IsTrailActive { get => _isTrailActive; set { if (SetProperty(ref _isTrailActive, value)) RaisePropertyChanged(nameof(ActiveTrailDrawable)); } }
        public string ActiveTrailDrawable => IsTrailActive ? ImageNames.TrailOn : ImageNames.TrailOff;

        /// <summary>
        /// Without a parent map, as in the fleet list, follow and trail do nothing.
        /// </summary>
        public IMvxCommand FollowCommand => _followCommand ??= new MvxCommand(() => ParentMapViewModel?.Follow(this));
        public IMvxCommand ToggleActiveTrailCommand => _toggleTrailCommand ??= new MvxAsyncCommand(() => ParentMapViewModel?.ToggleActiveTrail(this) ?? Task.CompletedTask);
        /// <summary>Opens a new notification rule for this asset or driver.</summary>
        public IMvxCommand NotificationCommand => _notificationCommand ??= new MvxAsyncCommand(() => Mvx.IoCProvider.Resolve<IMvxNavigationService>()
            .Navigate<NotificationRuleViewModel, NotificationRuleDto>(new NotificationRuleDto
            {
                Name = Name,
                AssetIds = IsDriver ? new List<long>() : new List<long> { FavouriteId },
                DriverIds = IsDriver ? new List<long> { FavouriteId } : new List<long>()
            }));

        /// <summary>Gets the last position from the server unless a recent one is held (or force is set).</summary>
        public async Task FetchPosition(bool force)
        {
            // Example: with a refresh rate of 30 seconds, a position stored 10 seconds ago is kept
            // and no call is made; after 30 seconds, or with force, the server is asked again. A
            // null position never counts as fresh.
            if (!force && _position != null && DateTime.UtcNow - _fetchedAt < TimeSpan.FromSeconds(Settings.MapRefreshRateSeconds))
                return;
            try
            {
                SetPosition(await Mvx.IoCProvider.Resolve<IAssetService>().GetPositionAsync(FavouriteId, IsDriver));
            }
            catch (Exception e)
            {
                // On failure PositionNotAvailable is set only if no position is held, so an older
                // one stays on show.
                Utilities.ErrorHandler.HandleError(e, false);
                PositionNotAvailable = _position == null;
            }
        }

        public void SetPosition(PositionDto position)
        {
            _position = position;
            // The time is stored even for a null result, but with no position the next unforced
            // fetch still goes to the server.
            _fetchedAt = DateTime.UtcNow;
            PositionNotAvailable = position == null;
            // A null position also clears the pin location.
            Location = position == null ? null : new Coordinate(position.Latitude, position.Longitude);
            // Many properties derive from _position, so all are raised together;
            // RedrawAnnotationIcon then lets the map redraw the pin.
            RaiseAllPropertiesChanged();
            RedrawAnnotationIcon.Raise();
        }

        /// <summary>The label beside the map pin: the values of the asset labels the user chose in the map tools.</summary>
        public string GetMapPinLabelString() => string.Join(" | ", Settings.AssetLabels.Select(LabelValue).Where(v => !string.IsNullOrWhiteSpace(v)));

        /// <summary>
        /// Drivers and assets swap roles: for a driver the description slot shows the associated
        /// name and the driver slot its own name, and the reverse for an asset. Options not listed
        /// give null and are dropped by the blank filter. Example: RegistrationNumber and Speed
        /// chosen with no position give the registration alone, with no separator.
        /// </summary>
        string LabelValue(AssetsLabelsOptions option) => option switch
        {
            AssetsLabelsOptions.AssetDescription => IsDriver ? AssociatedName : Description,
            AssetsLabelsOptions.RegistrationNumber => Entity.RegistrationNumber,
            AssetsLabelsOptions.FleetNumber => Entity.FleetNumber,
            AssetsLabelsOptions.AssetId => Entity.AssetCode,
            AssetsLabelsOptions.DriverName => IsDriver ? Name : AssociatedName,
            AssetsLabelsOptions.DriverId => Entity.DriverCode,
            AssetsLabelsOptions.EmployeeNumber => Entity.EmployeeNumber,
            AssetsLabelsOptions.Speed => _position == null ? null : FormatUtil.Speed(_position.Speed, Settings.MeasurementUnit),
            AssetsLabelsOptions.IgnitionStatus => IgnitionStatus,
            _ => null
        };

        /// <summary>
        /// ListViewModel.Matches searches this text, so the list filter finds a row by name,
        /// description or associated name.
        /// </summary>
        public override string ToString() => $"{Name} {Description} {AssociatedName}";
    }
}
