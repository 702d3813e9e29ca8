using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.ViewModels.Favourites;
using TalsaTix.Fleet.Data.Common.Enums;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities.Util;
using TMapViews.Models;

namespace TalsaTix.Fleet.Core
{
    /// <summary>A latitude/longitude pair.</summary>
    public class Coordinate : I2DLocation
    {
        public Coordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0:0.00000}, {1:0.00000}", Latitude, Longitude);
    }
}

namespace TalsaTix.Fleet.Core.Controls
{
    /// <summary>What the map's share button sends: the item shared, how, and the snapshot file attached.</summary>
    public class ShareInfo
    {
        public long FavouriteId { get; set; }
        public string AssociatedName { get; set; }
        public bool IsDriver { get; set; }
        public PositionDto FavouritePosition { get; set; }
        public MapContentType MapContentType { get; set; }
        public MapShareType MapShareType { get; set; }
        public string Description { get; set; }
        public string Attachment { get; set; }
        public I2DLocation Location { get; set; }
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Maps
{
    public interface IMapAnnotationViewModel : IBindingMapAnnotation, INotifyPropertyChanged
    {
        bool IsSelected { get; set; }
        /// <summary>Raised when the marker's icon must be drawn again (selection, status or labels changed).</summary>
        MvxInteraction RedrawAnnotationIcon { get; }
    }

    public interface IMapContextViewModel
    {
        MvxObservableCollection<IMapAnnotationViewModel> MapSource { get; }
        MvxObservableCollection<IBindingMapOverlay> OverlaySource { get; }
    }

    public interface IEventMapContextViewModel : IMapContextViewModel
    {
        TripEventViewModel SelectedEvent { get; set; }
    }

    /// <summary>A map pin; a view model too, as the pin dialogs (fragments) take it as their view model.</summary>
    public abstract class MapAnnotationViewModel : MvxViewModel, IMapAnnotationViewModel
    {
        bool _isSelected;
        I2DLocation _location;

        public MapViewModel ParentMapViewModel { get; set; }
        public MvxInteraction RedrawAnnotationIcon { get; } = new MvxInteraction();
        public I2DLocation Location { get => _location; set => SetProperty(ref _location, value); }
        public bool IsSelected { get => _isSelected; set { if (SetProperty(ref _isSelected, value)) RedrawAnnotationIcon.Raise(); } }
    }

    /// <summary>Map pins that overlap at the current zoom, drawn as one pin with a count.</summary>
    public class ClusterViewModel : MapAnnotationViewModel
    {
        public ClusterViewModel(FavouriteViewModel first)
        {
            ClusteredAnnotations.Add(first);
            Location = first.Location;
        }

        public List<FavouriteViewModel> ClusteredAnnotations { get; } = new List<FavouriteViewModel>();
    }

    /// <summary>A recorded position of a trip or of a favourite's trail.</summary>
    public class PositionViewModel : MapAnnotationViewModel
    {
        public PositionViewModel(TrailPointDto point, MapTripOption option)
        {
            Point = point;
            MapTripOption = option;
            Location = new Coordinate(point.Latitude, point.Longitude);
        }

        public TrailPointDto Point { get; }
        public MapTripOption MapTripOption { get; }
        public TripViewModel Trip { get; set; }
        public string FavouriteIcon { get; set; }
        public string FavouriteIconColour { get; set; }
    }

    /// <summary>A point of the active trail; tapping it shows when and where the favourite was there.</summary>
    public class TrailPositionViewModel : PositionViewModel
    {
        IMvxCommand _shareCommand, _toggleTrailCommand;

        public TrailPositionViewModel(TrailPointDto point, MapViewModel parent) : base(point, MapTripOption.CustomColour) { ParentMapViewModel = parent; }

        public string TimeStampStr => FormatUtil.Time(Point.Timestamp, "g");
        public string ReverseGeo => Addresses.AddressText.Of(Point.Address, Location);
        public string DisplaySpeed => FormatUtil.Speed(Point.Speed, ParentMapViewModel.MeasurementUnit);
        public string DisplayDirection => FormatUtil.Heading(Point.Heading);
        public IMvxCommand ShareCommand => _shareCommand ??= new MvxCommand(() =>
        {
            ParentMapViewModel.ShareInfo = new Controls.ShareInfo { MapContentType = MapContentType.Favourite, MapShareType = MapShareType.Snapshot, Location = Location, Description = ReverseGeo, AssociatedName = ParentMapViewModel.ActiveTrail?.Name };
            ParentMapViewModel.ShareInteraction.Raise();
        });
        public IMvxCommand ToggleActiveTrailCommand => _toggleTrailCommand ??= new MvxAsyncCommand(() => ParentMapViewModel.ToggleActiveTrail(ParentMapViewModel.ActiveTrail));
    }

    /// <summary>The line of a favourite's trail or a trip's route.</summary>
    public class TrailOverlay : IBindingMapOverlay
    {
        public TrailOverlay(List<PositionViewModel> points) { Points = points; }
        public List<PositionViewModel> Points { get; }
    }

    /// <summary>What a map shows: the fleet, one favourite's profile, a trip, or a trip being edited.</summary>
    public class MapObject
    {
        public MapObject(MapContentType contentType, FavouriteViewModel favourite = null, TripViewModel trip = null)
        {
            MapContentType = contentType;
            Favourite = favourite;
            Trip = trip;
        }

        public MapContentType MapContentType { get; }
        public FavouriteViewModel Favourite { get; }
        public TripViewModel Trip { get; }
    }

    public class ShareInfoViewModel
    {
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}
