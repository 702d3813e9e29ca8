/*
 * Shared constants and display formatting. The FormatUtil helpers convert kilometre values to the
 * user's measurement unit and format them with the current culture. They also render durations,
 * compass headings and local times as short strings.
 */
using System;
using System.Globalization;
using TalsaTix.Fleet.Common;
using TMapViews.Models;

namespace TalsaTix.Fleet.Utilities.Constants
{
    public static class ApiConstants
    {
        /// <summary>Default fleet server: the local replacement server. The user setting ServerUrl overrides it.</summary>
        public const string DefaultServerUrl = "http://127.0.0.1:5080";
        public const int AssetBarcodeLength = 8;
        public const int PageSize = 20;
    }
}

namespace TalsaTix.Fleet.Utilities.Messages.Interface
{
    public interface IMapMarker
    {
        I2DLocation MarkerLocation { get; }
    }
}

namespace TalsaTix.Fleet.Utilities.Resources
{
    /// <summary>Names of the drawables the view models hand to image bindings.</summary>
    public static class ImageNames
    {
        public const string DriverAvatar = "avatar_big";
        public const string DefaultAsset = "asset_default";
        public const string Follow = "btn_follow";
        public const string Followed = "btn_followed";
        public const string TrailOn = "icon_trail_on";
        public const string TrailOff = "icon_trail_off";
        public const string HaloRead = "halo_read";
        public const string HaloUnread = "halo_unread";
    }
}

namespace TalsaTix.Fleet.Utilities.Util
{
    public static class FormatUtil
    {
        const double KmPerMile = 1.609344;

        /// <summary>
        /// Dividing by 1.609344 serves both distance and speed, because km/h and mph share the same
        /// ratio. For example, 100 km in Imperial gives about 62.14.
        /// </summary>
        public static double FromKm(double km, FleetEnum.MeasurementUnit unit) => unit == FleetEnum.MeasurementUnit.Imperial ? km / KmPerMile : km;

        /// <summary>
        /// "0.#" keeps at most one decimal, so 62.137 shows as "62.1" followed by the unit for the
        /// measurement system.
        /// </summary>
        public static string Distance(double km, FleetEnum.MeasurementUnit unit) =>
            $"{FromKm(km, unit).ToString("0.#", CultureInfo.CurrentCulture)} {FleetEnum.DistanceUnits[unit]}";

        public static string Speed(double kmh, FleetEnum.MeasurementUnit unit) =>
            $"{Math.Round(FromKm(kmh, unit))} {FleetEnum.SpeedUnits[unit]}";

        /// <summary>
        /// One hour or more gives hours and minutes, so 1 h 5 min 30 s shows "1h 05m". Anything
        /// shorter gives minutes and seconds, so 45 s shows "0m 45s".
        /// </summary>
        public static string Duration(TimeSpan span) => span.TotalHours >= 1 ? $"{(int)span.TotalHours}h {span.Minutes:00}m" : $"{span.Minutes}m {span.Seconds:00}s";

        /// <summary>
        /// Degrees are first folded into 0–359 (-30 becomes 330) and then rounded to the nearest
        /// 45°. The final % 8 wraps values near 360 back to N; for example, 350 gives 7.78, which
        /// rounds to 8 and wraps to 0, "N".
        /// </summary>
        public static string Heading(int degrees) => new[] { "N", "NE", "E", "SE", "S", "SW", "W", "NW" }[(int)Math.Round(((degrees % 360 + 360) % 360) / 45.0) % 8];

        /// <summary>
        /// Null gives an empty string. Otherwise the value is shown in local time.
        /// </summary>
        public static string Time(DateTimeOffset? value, string pattern) => value?.ToLocalTime().ToString(pattern, CultureInfo.CurrentCulture) ?? string.Empty;
    }
}
