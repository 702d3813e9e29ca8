/*
 * Names each custom MvvmCross target binding through an extension method on its view type, so
 * binding code calls the method instead of repeating the string.
 */
using Android.Widget;

using FFImageLoading.Cross;

using TalsaTix.Fleet.Droid.Bindings;
using static TalsaTix.Fleet.Droid.Views.Maps.MapFragment;
using TalsaTix.Fleet.Utilities.Messages.Interface;

namespace TalsaTix.Fleet.Droid.Extensions
{
    // ReSharper disable once InconsistentNaming
    public static class BindingExtensions
    {
        public static string BindIconPreview(this ImageView image) => "IconPreview";

        public static string BindAnimatedVisibility(this Android.Views.View view) => "AnimatedVisibility";
  
        public static string BindViewIndex(this ViewSwitcher view) => "ViewIndex";
  
        /// <summary>
        /// Returns the name the binding class itself declares, so the two stay in step.
        /// </summary>
        public static string BindMapOverlayColor(this MapAdapter adapter) => MapOverlayColorTargetBinding.BindingName;

        public static string BindHapticClick(this Android.Views.View view) => "HapticTap";

        public static string MarkerLocation(this MapMarker marker) => $"{nameof(IMapMarker.MarkerLocation)}";
    }
}
