/*
 * Maps each app bar button type to the drawable resource id shown for it. Sixteen types have an
 * icon. Any other value, including an undefined integer cast to the enum, raises
 * ArgumentOutOfRangeException rather than falling back to a default icon.
 */
using System;
using TalsaTix.Fleet.Common.Enums;

namespace TalsaTix.Fleet.Droid.Bindings
{
    internal static class AppBarButtonsExtensions
    {
        /// <summary>
        /// Resolves the icon with a plain switch, so a new enum member also needs a case here or
        /// callers get the exception below.
        /// </summary>
        internal static int ToResourceIcon(this AppBarButtonType type)
        {
            switch (type)
            {
                case AppBarButtonType.ArrowLeft:
                    return Resource.Drawable.icon_arrow_left;
                case AppBarButtonType.Cross:
                    return Resource.Drawable.icon_nav_cross;
                case AppBarButtonType.Save:
                    return Resource.Drawable.icon_save_disk;
                case AppBarButtonType.Submit:
                    return Resource.Drawable.icon_submit;
                case AppBarButtonType.Upload:
                    return Resource.Drawable.icon_upload;
                case AppBarButtonType.MyLocation:
                    return Resource.Drawable.icon_main_program_my_location;
                case AppBarButtonType.EditTrail:
                    return Resource.Drawable.icon_app_bar_edit_new;
                // The two colour indicator types differ only in the colour of the wrench drawable,
                // blue or yellow.
                case AppBarButtonType.ColorIndicator:
                    return Resource.Drawable.wrench_blue_vector;
                case AppBarButtonType.ColorIndicatorYellow:
                    return Resource.Drawable.wrench_yellow_vector;
                case AppBarButtonType.LayerSwitch:
                    return Resource.Drawable.icon_layers;
                case AppBarButtonType.AboutTrail:
                    return Resource.Drawable.icon_info;
                case AppBarButtonType.DateRange:
                    return Resource.Drawable.icon_date;
                case AppBarButtonType.Edit:
                    return Resource.Drawable.icon_edit;
                case AppBarButtonType.Validate:
                    return Resource.Drawable.icon_validate;
                case AppBarButtonType.AboutTrailYellow:
                    return Resource.Drawable.icon_info_yellow;
                case AppBarButtonType.History:
                    return Resource.Drawable.icon_history;
                // Throwing here makes a missing mapping fail at the point where the icon is
                // requested.
                default:
                    throw new ArgumentOutOfRangeException(
                        nameof(type),
                        "No matching icon found for AppBarButtonType"
                    );
            }
        }
    }
}
