/*
 * Moves a map marker to the latitude and longitude of a bound two-dimensional location each time
 * the source value changes.
 */
using System;
using Android.Gms.Maps.Model;
using static TalsaTix.Fleet.Droid.Views.Maps.MapFragment;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;
using TMapViews.Models;

namespace TalsaTix.Fleet.Droid.Bindings
{
    internal class MarkerLocationTargetBinding : MvxAndroidTargetBinding<MapMarker, I2DLocation>
    {
        internal const string BindingName = "MarkerLocation";

        internal MarkerLocationTargetBinding(MapMarker marker) : base(marker)
        {
        }

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<MapMarker>(BindingName, marker =>
                new MarkerLocationTargetBinding(marker));
        }

        protected override void SetValueImpl(MapMarker target, I2DLocation value)
        {
            try
            {
                // With no native marker on the wrapper yet there is nothing to move, so the value
                // is dropped.
                if (target.Marker == null)
                {
                    return;
                }

                // Any exception while building or assigning the position, including one from a
                // null location value, is swallowed and leaves the marker where it was.
                target.Marker.Position = new LatLng(value.Latitude, value.Longitude);
            }
            catch (Exception) // ignored
            {
            }
        }
    }
}
