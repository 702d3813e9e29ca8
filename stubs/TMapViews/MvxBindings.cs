// Stands in for TMapViews' MvvmCross plugin: the map view with bindable commands, the adapter's bindable annotation source, markers that own binding contexts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using MvvmCross.Binding.BindingContext;
using TMapViews.Droid;
using TMapViews.Droid.Views;
using TMapViews.Models;

namespace TMapViews.MvxPlugins.Bindings.Droid
{
    public class MvxBindingMapView : BindingMapView
    {
        public MvxBindingMapView(Context context) : base(context) { }

        public MvxBindingMapView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ICommand MapReady { get; set; }
        public ICommand MarkerClick { get; set; }
        public ICommand MapClick { get; set; }

        protected override void OnReady() => Run(MapReady, null);

        protected override void OnAnnotationClicked(IBindingMapAnnotation annotation) => Run(MarkerClick, annotation);

        protected override void OnMapClicked(LatLng point) => Run(MapClick, point);

        static void Run(ICommand command, object parameter)
        {
            if (command?.CanExecute(parameter) == true) command.Execute(parameter);
        }
    }

    public class MvxBindingMapViewAdapter : BindingMapViewAdapter
    {
        public MvxBindingMapViewAdapter(BindingMapView mapView) : base(mapView) { }

        /// <summary>AnnotationSource for bindings: any list of annotations.</summary>
        public IEnumerable AndroidAnnotationSource
        {
            get => AnnotationSource;
            set => AnnotationSource = value as IEnumerable<IBindingMapAnnotation> ?? value?.OfType<IBindingMapAnnotation>().ToList();
        }

        public virtual MvxBindingMarker GetMvxBindingMarker() => new MvxBindingMarker();

        protected override Action<Marker> PrepareMarker(IBindingMapAnnotation annotation, MarkerOptions options)
        {
            var bindingMarker = GetMvxBindingMarker();
            bindingMarker.DataContext = annotation;
            options.SetIcon(bindingMarker.GetIcon());
            return marker => bindingMarker.Marker = marker;
        }
    }

    /// <summary>A marker's bindable side: icon, z-order and anchor reach the map marker once it exists.</summary>
    public class MvxBindingMarker : Java.Lang.Object, IMvxBindingContextOwner
    {
        Marker _marker;
        Drawable _icon;
        float _zIndex;
        PointF _anchor;

        public MvxBindingMarker() => BindingContext = new MvxBindingContext();

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public Marker Marker { get => _marker; set { _marker = value; Apply(); } }
        public Drawable Icon { get => _icon; set { _icon = value; Apply(); } }
        public float ZIndex { get => _zIndex; set { _zIndex = value; Apply(); } }
        public PointF Anchor { get => _anchor; set { _anchor = value; Apply(); } }

        void Apply()
        {
            if (_marker == null) return;
            if (_icon != null) _marker.SetIcon(GetIcon());
            _marker.ZIndex = _zIndex;
            if (_anchor != null) _marker.SetAnchor(_anchor.X, _anchor.Y);
        }

        public BitmapDescriptor GetIcon()
        {
            if (_icon == null) return BitmapDescriptorFactory.DefaultMarker();
            if (_icon is BitmapDrawable bd && bd.Bitmap != null) return BitmapDescriptorFactory.FromBitmap(bd.Bitmap);
            var bitmap = Bitmap.CreateBitmap(Math.Max(1, _icon.IntrinsicWidth), Math.Max(1, _icon.IntrinsicHeight), Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            _icon.SetBounds(0, 0, bitmap.Width, bitmap.Height);
            _icon.Draw(canvas);
            return BitmapDescriptorFactory.FromBitmap(bitmap);
        }
    }
}
