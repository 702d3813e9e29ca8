/*
 * Picks one of four quicklink arrow drawables from two flags: the bound bool chooses the AR
 * variant and the converter parameter chooses collapsed or expanded.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;

using Xamarin.Essentials;

using ResourceCopy = TalsaTix.Fleet.Language.Resources;

namespace TalsaTix.Fleet.Droid.Converters
{
    public class QuicklinksImageConverter : MvxValueConverter<bool, int>
    {
        protected override int Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a boxed bool, because a null or other type makes this cast
            // throw.
            var state = (bool)parameter;

            if (value)
            {
                if (state)
                {
                    return Resource.Drawable.QuicklinkCollapsedAR;
                }

                return Resource.Drawable.QuicklinkExpandedAR;   
            }

            if (state)
            {
                return Resource.Drawable.QuicklinkCollapsed;
            }
            return Resource.Drawable.QuicklinkExpanded;
            
        }
    }
}
