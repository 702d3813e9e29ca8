// Stands in for Google Play services Maps (Android.Gms.Maps.Model): coordinates, bounds, camera positions, icons, markers, polylines.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = Math.Max(-90, Math.Min(90, latitude));
            Longitude = longitude >= -180 && longitude < 180 ? longitude : ((longitude + 180) % 360 + 360) % 360 - 180;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => $"lat/lng: ({Latitude},{Longitude})";
    }

    /// <summary>
    /// No check is made here that the southwest latitude is not above the northeast one; the real
    /// constructor throws IllegalArgumentException in that case.
    /// </summary>
    public class LatLngBounds(LatLng southwest, LatLng northeast) : Java.Lang.Object
    {
        public LatLng Southwest { get; } = southwest;
        public LatLng Northeast { get; } = northeast;
        /// <summary>
        /// Longitudes are simply averaged, so bounds crossing the 180th meridian get a centre on
        /// the far side of the globe, unlike the real class.
        /// </summary>
        public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);

        public class Builder : Java.Lang.Object
        {
            readonly List<LatLng> _points = new List<LatLng>();

            public Builder Include(LatLng point)
            {
                _points.Add(point);
                return this;
            }

            /// <summary>
            /// With no points this throws InvalidOperationException where the real builder throws
            /// IllegalStateException, and longitudes take plain minimum and maximum rather than the
            /// narrower span across the 180th meridian.
            /// </summary>
            public LatLngBounds Build() => _points.Count == 0 ? throw new InvalidOperationException("no included points")
                : new LatLngBounds(new LatLng(_points.Min(p => p.Latitude), _points.Min(p => p.Longitude)), new LatLng(_points.Max(p => p.Latitude), _points.Max(p => p.Longitude)));
        }
    }

    public class CameraPosition(LatLng target, float zoom, float tilt, float bearing) : Java.Lang.Object
    {
        public LatLng Target { get; } = target;
        public float Zoom { get; } = zoom;
        public float Tilt { get; } = tilt;
        public float Bearing { get; } = bearing;
    }

    public class VisibleRegion(LatLngBounds bounds) : Java.Lang.Object
    {
        public LatLngBounds LatLngBounds { get; } = bounds;
    }

    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        public Bitmap Bitmap { get; internal set; }
        public int ResourceId { get; internal set; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor { Bitmap = image };
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor { ResourceId = resourceId };
        public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor();
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
    }

    public abstract class MapItem : Java.Lang.Object
    {
        internal GoogleMap Map;

        public Java.Lang.Object Tag { get; set; }
        public bool Visible { get; set; } = true;
        public float ZIndex { get; set; }

        public void Remove()
        {
            Map?.RemoveItem(this);
            Map = null;
        }
    }

    public class Marker : MapItem
    {
        internal Marker(MarkerOptions o) => (Position, Icon) = (o.Position, o.Icon);

        public LatLng Position { get; set; }
        public BitmapDescriptor Icon { get; private set; }
        public float AnchorU { get; private set; } = 0.5f;
        public float AnchorV { get; private set; } = 1f;

        public void SetIcon(BitmapDescriptor icon) => Icon = icon;
        public void SetAnchor(float u, float v) => (AnchorU, AnchorV) = (u, v);
    }

    public class PolylineOptions : Java.Lang.Object
    {
        public List<LatLng> Points { get; } = new List<LatLng>();
        public int Color { get; private set; } = unchecked((int)0xFF000000);
        public float Width { get; private set; } = 10f;

        public PolylineOptions Add(params LatLng[] points) { Points.AddRange(points); return this; }
        public PolylineOptions InvokeColor(int color) { Color = color; return this; }
        public PolylineOptions InvokeWidth(float width) { Width = width; return this; }
    }

    public class Polyline : MapItem
    {
        internal Polyline(PolylineOptions o) => (Points, Color, Width) = (o.Points.ToList(), o.Color, o.Width);

        public IList<LatLng> Points { get; set; }
        public int Color { get; set; }
        public float Width { get; set; }
    }

    /// <summary>Shapes the app tells apart; nothing it calls makes them.</summary>
    public class Polygon : MapItem { }

    public class Circle : MapItem { }

    public class GroundOverlay : MapItem { }
}
