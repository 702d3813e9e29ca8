/*
 * Converts between the core Coordinate type and the Google Maps LatLng type in both directions for
 * MvvmCross bindings.
 */
using Android.Gms.Maps.Model;

using TalsaTix.Fleet.Core;

using MvvmCross.Converters;

namespace TalsaTix.Fleet.Droid.Converters
{
    public class CoordinateToLatLngValueConverter : MvxValueConverter<Coordinate, LatLng>
    {
        protected override LatLng Convert(Coordinate value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null Coordinate becomes LatLng(0, 0) instead of throwing.
            return new LatLng(value?.Latitude ?? 0, value?.Longitude ?? 0);
        }

        protected override Coordinate ConvertBack(LatLng value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Copies both values back into a new Coordinate.
            return new Coordinate(value.Latitude, value.Longitude);
        }
    }
}
