/*
 * Sets a map adapter's overlay colour from the map view model, choosing by the view model's
 * context. In a favourites context the colour follows the active trail's icon colour, looked up in
 * the asset icon colour table, and is fully transparent when no trail is active. In any other
 * context it is opaque blue.
 */
using System.Globalization;
using System.Linq;
using Android.Graphics;
using Android.Gms.Maps;
using TalsaTix.Fleet.Core.ViewModels.Maps;
using static TalsaTix.Fleet.Droid.Views.Maps.MapFragment;
using TalsaTix.Fleet.Utilities;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;

namespace TalsaTix.Fleet.Droid.Bindings
{
    public class MapOverlayColorTargetBinding : MvxAndroidTargetBinding<MapAdapter, MapViewModel>
    {
        public static string BindingName => "BindOverlayColor";

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<MapAdapter>(BindingName,
                adapter => new MapOverlayColorTargetBinding(adapter));
        }

        public MapOverlayColorTargetBinding(MapAdapter target) : base(target)
        {
        }

        protected override void SetValueImpl(MapAdapter target, MapViewModel value)
        {
            if (value.ContextViewModel is FavouritesMapViewModel)
            {
                if (value.ActiveTrail == null)
                {
                    target.OverlayColor = Color.Argb(0, 0, 0, 0);
                    return;
                }

                // If no entry's key matches, FirstOrDefault returns a default entry whose Value is
                // null, so the default asset colour is used instead.
                var selectedColor = AssetIcon.AssetIconColours()
                    .FirstOrDefault(s => s.Key == value.ActiveTrail?.IconColor).Value ??
                    AssetIcon.DefaultAssetIconColour.Value;
                // The colour string is read as eight hex digits in alpha, red, green, blue order:
                // "80FF0000" gives alpha 128 and red 255, a half-transparent red.
                var overlayColor = Color.Argb(
                    int.Parse(selectedColor.Substring(0, 2), NumberStyles.HexNumber),
                    int.Parse(selectedColor.Substring(2, 2), NumberStyles.HexNumber),
                    int.Parse(selectedColor.Substring(4, 2), NumberStyles.HexNumber),
                    int.Parse(selectedColor.Substring(6, 2), NumberStyles.HexNumber)
                );
                target.OverlayColor = overlayColor;
                return;
            }

            target.OverlayColor = Color.Argb(255, 0, 0, 255);
        }
    }
}
