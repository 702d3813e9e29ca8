// Stands in for Google Play services Maps (Android.Gms.Maps): a map holding markers, polylines and a camera on a Web Mercator projection; moves and clicks fire the listeners; no tiles.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback : IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool MyLocationButtonEnabled { get; set; } = true;
    }

    /// <summary>Web Mercator at the camera's zoom, 256 px world tiles, centred on the camera target.</summary>
    public class Projection(CameraPosition camera, int width, int height) : Java.Lang.Object
    {
        double Scale => 256 * Math.Pow(2, camera.Zoom);

        internal static (double X, double Y) World(LatLng p)
        {
            var sin = Math.Max(-0.9999, Math.Min(0.9999, Math.Sin(p.Latitude * Math.PI / 180)));
            return ((p.Longitude + 180) / 360, 0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI));
        }

        /// <summary>
        /// The camera's tilt and bearing are ignored, so points map as if the camera looked
        /// straight down with north up; the real projection takes both into account.
        /// </summary>
        public Point ToScreenLocation(LatLng location)
        {
            var (x, y) = World(location);
            var (cx, cy) = World(camera.Target);
            return new Point((int)Math.Round((x - cx) * Scale + width / 2.0), (int)Math.Round((y - cy) * Scale + height / 2.0));
        }

        public LatLng FromScreenLocation(Point point)
        {
            var (cx, cy) = World(camera.Target);
            var x = cx + (point.X - width / 2.0) / Scale;
            var y = cy + (point.Y - height / 2.0) / Scale;
            return new LatLng(90 - 360 * Math.Atan(Math.Exp((y - 0.5) * 2 * Math.PI)) / Math.PI, x * 360 - 180);
        }

        public VisibleRegion VisibleRegion =>
            new VisibleRegion(new LatLngBounds(FromScreenLocation(new Point(0, height)), FromScreenLocation(new Point(width, 0))));
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(Func<CameraPosition, int, int, CameraPosition> apply) => Apply = apply;

        internal Func<CameraPosition, int, int, CameraPosition> Apply { get; }
    }

    public static class CameraUpdateFactory
    {
        static CameraPosition With(CameraPosition c, LatLng target = null, float? zoom = null) =>
            new CameraPosition(target ?? c.Target, Math.Max(GoogleMap.MinZoom, Math.Min(GoogleMap.MaxZoom, zoom ?? c.Zoom)), c.Tilt, c.Bearing);

        public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate((c, w, h) => With(c, latLng));
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate((c, w, h) => With(c, latLng, zoom));

        /// <summary>Centres the bounds and takes the largest zoom at which they fit inside the viewport less the padding.</summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate((c, w, h) =>
        {
            var (x1, y1) = Projection.World(bounds.Southwest);
            var (x2, y2) = Projection.World(bounds.Northeast);
            // Taking the absolute spans makes bounds whose southwest longitude lies east of their
            // northeast one fit the long way round the globe, while the real library reads such
            // bounds as crossing the 180th meridian.
            double spanX = Math.Abs(x2 - x1), spanY = Math.Abs(y1 - y2);
            double fitW = Math.Max(1, w - 2 * padding), fitH = Math.Max(1, h - 2 * padding);
            var zoom = Math.Min(spanX > 0 ? Math.Log2(fitW / (256 * spanX)) : GoogleMap.MaxZoom, spanY > 0 ? Math.Log2(fitH / (256 * spanY)) : GoogleMap.MaxZoom);
            return With(c, bounds.Center, (float)zoom);
        });
    }

    public class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1, MapTypeSatellite = 2, MapTypeHybrid = 4;
        public const float MinZoom = 2f, MaxZoom = 21f;

        public interface ICancelableCallback : IJavaObject
        {
            void OnCancel();
            void OnFinish();
        }

        public interface ISnapshotReadyCallback : IJavaObject
        {
            void OnSnapshotReady(Bitmap snapshot);
        }

        public class CameraMoveStartedEventArgs(int reason) : EventArgs
        {
            public int Reason { get; } = reason;
        }

        public class MarkerClickEventArgs(bool handled, Marker marker) : EventArgs
        {
            public bool Handled { get; set; } = handled;
            public Marker Marker { get; } = marker;
        }

        public class MapClickEventArgs(LatLng point) : EventArgs
        {
            public LatLng Point { get; } = point;
        }

        readonly List<MapItem> _items = new List<MapItem>();
        readonly Func<(int Width, int Height)> _viewport;
        ICancelableCallback _pendingCallback;

        public GoogleMap(Func<(int Width, int Height)> viewport) => _viewport = viewport;

        public int MapType { get; set; } = MapTypeNormal;
        public bool MyLocationEnabled { get; set; }
        public UiSettings UiSettings { get; } = new UiSettings();
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), MinZoom, 0, 0);
        public IReadOnlyList<Marker> Markers => _items.OfType<Marker>().ToList();
        public IReadOnlyList<Polyline> Polylines => _items.OfType<Polyline>().ToList();

        (int W, int H) Size
        {
            get
            {
                var (w, h) = _viewport();
                // A view that has not been laid out yet counts as 1080 by 1920 pixels, so a
                // newLatLngBounds update works before layout here, where the real map throws
                // IllegalStateException for that update until the map has a size.
                return (w > 0 ? w : 1080, h > 0 ? h : 1920);
            }
        }

        public Projection Projection => new Projection(CameraPosition, Size.W, Size.H);

        public event EventHandler CameraIdle;
        public event EventHandler<CameraMoveStartedEventArgs> CameraMoveStarted;
        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        public event EventHandler<MapClickEventArgs> MapClick;

        T Add<T>(T item) where T : MapItem
        {
            item.Map = this;
            _items.Add(item);
            return item;
        }

        internal void RemoveItem(MapItem item) => _items.Remove(item);

        public Marker AddMarker(MarkerOptions options) => Add(new Marker(options));
        public Polyline AddPolyline(PolylineOptions options) => Add(new Polyline(options));

        /// <summary>The move starts now and ends on the next turn of the UI queue: finish callback, then idle. A newer move cancels a running one.</summary>
        public void AnimateCamera(CameraUpdate update, ICancelableCallback callback)
        {
            var previous = _pendingCallback;
            _pendingCallback = null;
            previous?.OnCancel();
            _pendingCallback = callback;
            CameraMoveStarted?.Invoke(this, new CameraMoveStartedEventArgs(3));
            var target = update.Apply(CameraPosition, Size.W, Size.H);
            new Handler(Looper.MainLooper).Post(() =>
            {
                CameraPosition = target;
                if (_pendingCallback == callback)
                {
                    _pendingCallback = null;
                    callback?.OnFinish();
                }
                CameraIdle?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>A blank picture the size of the viewport: no tiles are drawn.</summary>
        public void Snapshot(ISnapshotReadyCallback callback) =>
            new Handler(Looper.MainLooper).Post(() => callback.OnSnapshotReady(Bitmap.CreateBitmap(Size.W, Size.H, Bitmap.Config.Argb8888)));

        /// <summary>
        /// Neither method exists on the real map; each raises its event directly in place of a
        /// user's touch.
        /// </summary>
        public bool ClickMarker(Marker marker)
        {
            var args = new MarkerClickEventArgs(false, marker);
            MarkerClick?.Invoke(this, args);
            return args.Handled;
        }

        public void ClickMap(LatLng point) => MapClick?.Invoke(this, new MapClickEventArgs(point));
    }

    public class MapView : FrameLayout
    {
        public MapView(Context context) : base(context) { }

        public MapView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public GoogleMap Map { get; private set; }

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            Map ??= new GoogleMap(() => (Width, Height));
            new Handler(Looper.MainLooper).Post(() => callback.OnMapReady(Map));
        }

        // Nothing is rendered, so there is nothing to start or stop.
        public void OnCreate(Bundle savedInstanceState) { }
        public void OnResume() { }
        public void OnPause() { }
        public void OnDestroy() { }
        public void OnLowMemory() { }
        public void OnSaveInstanceState(Bundle outState) { }
    }
}
