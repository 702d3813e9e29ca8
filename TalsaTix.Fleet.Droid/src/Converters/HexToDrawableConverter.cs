/*
 * Turns an asset icon colour key into a solid ColorDrawable by looking the key up in AssetIcon's
 * colour table and parsing the hex string it maps to.
 */
using Android.Graphics;
using Android.Graphics.Drawables;

using TalsaTix.Fleet.Utilities;

using MvvmCross.Converters;

using System;
using System.Globalization;
using System.Linq;

namespace TalsaTix.Fleet.Droid.Converters
{
    public class HexToDrawableConverter : MvxValueConverter<string, Drawable>
    {
        protected override Drawable Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unmatched key makes FirstOrDefault return null, so the default icon colour's
            // value is used.
            var hexValue = AssetIcon.AssetIconColours()
                                  .Where(s => s.Key == value)
                                  .Select(s => s.Value)
                                  .FirstOrDefault()
                           ?? AssetIcon.DefaultAssetIconColour.Value;

            // The hex digits parse to an int that Color reads as ARGB, so in an eight-digit value
            // like FF336699 the first pair is alpha, giving opaque 336699.
            var color = new Color(int.Parse(hexValue, NumberStyles.HexNumber));
            return new ColorDrawable(color);
        }
    }
}
