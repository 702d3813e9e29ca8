using System;
using System.Globalization;

using MvvmCross.Converters;

namespace TalsaTix.Fleet.Droid.Converters
{
    /// <summary>
    /// Handling the display of images that come from the Asset type
    /// </summary>
    public class AssetDefaultImageConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: "Truck-Large.jpg" becomes "res:truck_large". Lowering first also strips
            // ".JPG". A null value throws.
            var fileName = value.ToLower().Replace("-", "_").Replace(".jpg", "");

            return string.Format("res:{0}", fileName);
        }
    }
}
