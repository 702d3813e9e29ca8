using System;
using System.Globalization;

using MvvmCross.Converters;

using Xamarin.Essentials;

namespace TalsaTix.Fleet.Droid.Converters
{
    /// <summary>
    /// Handling the display of images that come from the Asset or asset-class
    /// </summary>
    public class AssetImageUrlConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or empty input yields the "emptyUrl" placeholder rather than an empty string;
            // other values pass through unchanged.
            if (string.IsNullOrEmpty(value))
            {
                return "emptyUrl";
            }

            return value;
        }
    }
}
