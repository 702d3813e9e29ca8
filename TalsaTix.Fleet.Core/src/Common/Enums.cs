/*
 * Enum types shared by the fleet app, plus two FleetEnum tables that map a measurement unit to the
 * text of its speed and distance unit. Each member's integer value is its position, starting at 0,
 * so reordering members changes the numbers they stand for.
 */
using System.Collections.Generic;

namespace TalsaTix.Fleet.Common
{
    /// <summary>
    /// Unknown comes first, so default(MovingStatus) is Unknown.
    /// </summary>
    public enum MovingStatus { Unknown, Moving, Stopped, Idle, Idling, Stationary, Paused }

    public enum DeviceType { Phone, Tablet }

    public enum PlatformType { Android, iOS, Other }

    public enum MapContentType { Favourite, Trip, VehicleProfile, EditTrip, TripEvents }

    public static class FleetEnum
    {
        public enum MeasurementUnit { Metric, Imperial }

        public enum ConsumptionUnit { LitresPer100Km, KmPerLitre, MilesPerGallon }

        /// <summary>
        /// Both units have an entry. An integer cast to MeasurementUnit outside the enum is not a
        /// key, and the indexer throws KeyNotFoundException for it. Example:
        /// SpeedUnits[MeasurementUnit.Imperial] gives "mph".
        /// </summary>
        public static readonly IReadOnlyDictionary<MeasurementUnit, string> SpeedUnits =
            new Dictionary<MeasurementUnit, string> { [MeasurementUnit.Metric] = "km/h", [MeasurementUnit.Imperial] = "mph" };

        /// <summary>
        /// Same keys as SpeedUnits; DistanceUnits[MeasurementUnit.Metric] gives "km".
        /// </summary>
        public static readonly IReadOnlyDictionary<MeasurementUnit, string> DistanceUnits =
            new Dictionary<MeasurementUnit, string> { [MeasurementUnit.Metric] = "km", [MeasurementUnit.Imperial] = "mi" };
    }
}

namespace TalsaTix.Fleet.Common.Enums
{
    public enum AppBarButtonType
    {
        ArrowLeft, Cross, Save, Submit, Upload, MyLocation, EditTrail, ColorIndicator, ColorIndicatorYellow,
        LayerSwitch, AboutTrail, DateRange, Edit, Validate, AboutTrailYellow, History, ProfileImage
    }

    public enum AppBarButtonPosition { Left, Right }

    public enum WidgetHeaderButtonType { Edit, Upload }

    public enum AssetsLabelsOptions
    {
        AssetDescription, RegistrationNumber, FleetNumber, AssetId, DriverName, DriverId, EmployeeNumber, Speed, IgnitionStatus
    }

    /// <summary>
    /// Denied is 0, so an unset PermissionResponse reads as Denied.
    /// </summary>
    public enum PermissionResponse { Denied, Granted, Limited, Unknown }

    public enum MapShareType { ShareMovement, Snapshot, TripShareButton }

    public enum DashboardItemType { DrivingEvents, AverageTripDistance, AverageTripDuration }

    public enum DashboardEntityType { Assets, Drivers }

    public enum DashboardDateRange { Today, Yesterday, Last7Days, Last30Days, ThisMonth, LastMonth }
}
