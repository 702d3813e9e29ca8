// Stands in for TMapViews (TMapViews.Droid): the bindable map view and its adapter turning annotation and overlay sources into markers and shapes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Util;
using TMapViews.Droid.Models;
using TMapViews.Droid.Views;
using TMapViews.Models;

namespace TMapViews.Droid
{
    public static class LocationExtensions
    {
        public static LatLng ToLatLng(this I2DLocation location) => new LatLng(location.Latitude, location.Longitude);
    }

    public class BindingMapViewAdapter : Java.Lang.Object
    {
        IEnumerable<IBindingMapAnnotation> _annotationSource;
        IEnumerable<IBindingMapOverlay> _overlaySource;
        readonly List<Java.Lang.Object> _shapes = new List<Java.Lang.Object>();
        protected List<Marker> _markers = new List<Marker>();

        public BindingMapViewAdapter(BindingMapView mapView) => MapView = mapView;

        public BindingMapView MapView { get; }

        public virtual IEnumerable<IBindingMapAnnotation> AnnotationSource
        {
            get => _annotationSource;
            set
            {
                if (_annotationSource is INotifyCollectionChanged old) old.CollectionChanged -= OnAnnotationsChanged;
                _annotationSource = value;
                if (value is INotifyCollectionChanged now) now.CollectionChanged += OnAnnotationsChanged;
                UpdateAnnotations();
            }
        }

        public virtual IEnumerable<IBindingMapOverlay> OverlaySource
        {
            get => _overlaySource;
            set
            {
                _overlaySource = value;
                foreach (var shape in _shapes) (shape as MapItem)?.Remove();
                _shapes.Clear();
                if (!MapView.IsReady || !MapView.AnnotationsVisible || value == null) return;
                foreach (var overlay in value.Where(o => o != null).ToList())
                {
                    var options = AddBindingMapOverlay(overlay);
                    if (options != null && AddOverlay(options) is Java.Lang.Object shape) _shapes.Add(shape);
                }
            }
        }

        void OnAnnotationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            void Apply()
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                    case NotifyCollectionChangedAction.Remove:
                    case NotifyCollectionChangedAction.Replace:
                        foreach (var a in e.OldItems?.OfType<IBindingMapAnnotation>() ?? Enumerable.Empty<IBindingMapAnnotation>()) RemoveAnnotation(a);
                        foreach (var a in e.NewItems?.OfType<IBindingMapAnnotation>() ?? Enumerable.Empty<IBindingMapAnnotation>()) AddAnnotation(a);
                        break;
                    default:
                        UpdateAnnotations();
                        break;
                }
            }
            if (Looper.MyLooper() == Looper.MainLooper) Apply();
            else new Handler(Looper.MainLooper).Post(Apply);
        }

        public virtual void UpdateAnnotations()
        {
            foreach (var marker in MapView.GoogleMap?.Markers ?? new List<Marker>()) marker.Remove();
            _markers?.Clear();
            foreach (var annotation in AnnotationSource?.ToList() ?? new List<IBindingMapAnnotation>()) AddAnnotation(annotation);
        }

        public virtual MarkerOptions GetMarkerOptionsForPin(IBindingMapAnnotation annotation) =>
            annotation?.Location == null ? null : new MarkerOptions().SetPosition(annotation.Location.ToLatLng());

        /// <summary>Sees a marker's options before it is added; what it returns gets the marker.</summary>
        protected virtual Action<Marker> PrepareMarker(IBindingMapAnnotation annotation, MarkerOptions options) => null;

        public virtual void AddAnnotation(IBindingMapAnnotation annotation)
        {
            if (!MapView.IsReady || !MapView.AnnotationsVisible || annotation == null) return;
            var options = GetMarkerOptionsForPin(annotation);
            if (options == null) return;
            var attach = PrepareMarker(annotation, options);
            var marker = MapView.GoogleMap.AddMarker(options);
            marker.Tag = new AnnotationTag { Annotation = annotation };
            attach?.Invoke(marker);
            (_markers ??= new List<Marker>()).Add(marker);
        }

        public virtual void RemoveAnnotation(IBindingMapAnnotation annotation)
        {
            foreach (var marker in MapView.GoogleMap?.Markers.Where(m => (m.Tag as AnnotationTag)?.Annotation == annotation).ToList() ?? new List<Marker>())
            {
                marker.Remove();
                _markers?.Remove(marker);
            }
        }

        public virtual IJavaObject AddBindingMapOverlay(IBindingMapOverlay overlay) => null;

        /// <summary>Polylines: the only shape options the app makes.</summary>
        public Java.Lang.Object AddOverlay(IJavaObject options) => options is PolylineOptions o ? MapView.GoogleMap.AddPolyline(o) : null;

        public IBindingMapAnnotation AnnotationOf(Marker marker) => (marker?.Tag as AnnotationTag)?.Annotation as IBindingMapAnnotation;
    }
}

namespace TMapViews.Droid.Models
{
    public class AnnotationTag : Java.Lang.Object
    {
        public object Annotation { get; set; }
    }
}

namespace TMapViews.Droid.Views
{
    public class BindingMapView : MapView, IOnMapReadyCallback
    {
        bool _myLocation, _annotationsVisible = true;
        int _mapType = GoogleMap.MapTypeNormal;

        public BindingMapView(Context context) : base(context) { }

        public BindingMapView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public GoogleMap GoogleMap { get; private set; }
        public bool IsReady { get; private set; }
        public BindingMapViewAdapter Adapter { get; private set; }

        // Gestures: kept as set; only a host's ClickMarker/ClickMap reach the map.
        public bool RotateGesturesEnabled { get; set; }
        public bool TiltGesturesEnabled { get; set; }
        public bool ScrollGesturesEnabled { get; set; }
        public bool ZoomControlsEnabled { get; set; }
        public bool ZoomGesturesEnabled { get; set; }
        public bool MyLocationEnabled { get => _myLocation; set { _myLocation = value; ApplySettings(); } }
        public int MapType { get => _mapType; set { _mapType = value; ApplySettings(); } }

        /// <summary>Hiding takes every marker and shape off; showing puts the sources back.</summary>
        public bool AnnotationsVisible
        {
            get => _annotationsVisible;
            set
            {
                if (_annotationsVisible == value) return;
                _annotationsVisible = value;
                RefreshAdapter();
            }
        }

        void ApplySettings()
        {
            if (GoogleMap == null) return;
            GoogleMap.MyLocationEnabled = _myLocation;
            GoogleMap.MapType = _mapType;
        }

        void RefreshAdapter()
        {
            if (Adapter == null || !IsReady) return;
            Adapter.UpdateAnnotations();
            Adapter.OverlaySource = Adapter.OverlaySource;
        }

        public void Initialize(Activity activity, BindingMapViewAdapter adapter)
        {
            Adapter = adapter;
            OnCreate(null);
            GetMapAsync(this);
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            if (GoogleMap == googleMap) return;
            GoogleMap = googleMap;
            ApplySettings();
            googleMap.MarkerClick += (s, e) =>
            {
                e.Handled = true;
                OnAnnotationClicked(Adapter?.AnnotationOf(e.Marker));
            };
            googleMap.MapClick += (s, e) => OnMapClicked(e.Point);
            IsReady = true;
            RefreshAdapter();
            OnReady();
        }

        protected virtual void OnReady() { }

        protected virtual void OnAnnotationClicked(IBindingMapAnnotation annotation) { }

        protected virtual void OnMapClicked(LatLng point) { }
    }
}
