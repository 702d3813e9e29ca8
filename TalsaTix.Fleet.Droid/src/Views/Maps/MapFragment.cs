/*
 * Shows a Google map in an MvvmCross fragment, bound to a MapViewModel for markers, overlays, map
 * type, progress and a subscription banner, and answers the view model's interactions for
 * centring, sharing, tools and detail panels. OnCreateView gives the view model three screen
 * callbacks, hooks the map-ready command and applies bindings, and only then initialises the map.
 * Once the map is ready, camera events drive cluster reassessment. Sharing sends centring through
 * a storage-permission check, a merged snapshot saved as a PNG, and an email chooser. The nested
 * MapAdapter tags each shape and marker with its bound item, and MapMarker draws icons by
 * annotation type.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Google.Android.Material.AppBar;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.Platform.UserInteraction;
using TalsaTix.Fleet.Core.Routers;
using TalsaTix.Fleet.Core.ViewModels.Favourites;
using TalsaTix.Fleet.Core.ViewModels.Maps;
using TalsaTix.Fleet.Data.Common.Enums;
using TalsaTix.Fleet.Droid.Converters;
using TalsaTix.Fleet.Droid.Extensions;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using TalsaTix.Fleet.Droid.Views.Navigation;
using TalsaTix.Fleet.Droid.Views.Utils;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities;
using TalsaTix.Fleet.Utilities.Platform.UserInteraction;
using TalsaTix.Mobile.Core.WebApi.Shared.Enums;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Commands;
using MvvmCross.Converters;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TMapViews.Droid;
using TMapViews.Droid.Models;
using TMapViews.Droid.Views;
using TMapViews.Models;
using TMapViews.MvxPlugins.Bindings.Droid;
using static TalsaTix.Mobile.Core.WebApi.Shared.Enums.CoreEnums;
using ContextWrapper = Android.Content.ContextWrapper;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace TalsaTix.Fleet.Droid.Views.Maps
{
    /// <summary>
    /// Implements ISnapshotReadyCallback so GoogleMap.Snapshot can hand its bitmap to
    /// OnSnapshotReady. It implements IMvxOverridePresentationAttribute so MvvmCross asks
    /// PresentationAttribute where to place each request. It implements IOnBackListener so
    /// HandleBack can close an open detail panel before the base back handling runs.
    /// </summary>
    public class MapFragment : BaseFragment<MapViewModel>, GoogleMap.ISnapshotReadyCallback, IMvxOverridePresentationAttribute, IOnBackListener
    {
        float _mapZoom;
        /// <summary>
        /// Holds the detail panel most recently placed in the map overlay by ShowPointOfInterest,
        /// or null once ClosePointOfInterest has removed it. MapProgress reads it to refresh an
        /// open favourite panel when network activity changes.
        /// </summary>
        MvxFragment _dialogFragment;
        /// <summary>
        /// Set in every centring branch just before its camera animation starts. The next
        /// CameraIdle clears it, and that idle then skips the cluster reassessment.
        /// </summary>
        bool _isAutoMoving;
        View _view;
        MvxBindingMapView _map;
        MapAdapter _mapAdapter;
        /// <summary>
        /// True only while TakeScreenShotAsync waits for the storage permission result.
        /// </summary>
        bool _isCheckingPermission;
        LinearLayout _subscriptionManagementBanner;
        LinearLayout _assetsLayout;
        TextView _bannerTopText;
        TextView _bannerBottomText;
        bool _isCenteringOnFollowed;
        /// <summary>
        /// True from a share request until a share animation's completion callback clears it. While
        /// it is set, OnCenterInteractionRequested ends its camera move with a screenshot instead
        /// of only reporting the move complete.
        /// </summary>
        bool _isSharing;
        MvxInteraction _resetBindingsInteraction;
        /// <summary>
        /// Backing field for MapReadyCommand, cached so each read returns the same command
        /// instance.
        /// </summary>
        MvxCommand _mapReadyCommand;

        /// <summary>
        /// OnResetBindingsInteractionRequested also uses this set. After the map is ready it
        /// appends its keyed adapter bindings here, so that handler depends on SetupBindings having
        /// run first for the current view.
        /// </summary>
        MvxFluentBindingDescriptionSet<MapFragment, MapViewModel> _bindingSet;
        protected override int FragmentLayoutId => Resource.Layout.fragment_map;

        /// <summary>
        /// Picks the container MvvmCross shows the map in for each request, checking the device
        /// first, then the content type, then falling back to the phone default. For example, a
        /// phone request carrying a MapViewModel instance with EditTrip content lands in
        /// edittrip_container inside EditTripFragment. A request that only names the view-model
        /// type falls through to content_frame.
        /// </summary>
        public MvxBasePresentationAttribute PresentationAttribute(MvxViewModelRequest request)
        {
            // On tablets the map always goes to the maps pane, whatever the request is.
            if (((ContextWrapper)Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity).IsTablet())
            {
                // Unlike the phone default below, the third argument is false here. Both use an
                // inclusive pop of the back stack.
                return new MvxFragmentPresentationAttribute(typeof(Core.ViewModels.Navigation.NavigationContainerViewModel), Resource.Id.content_frame, false, popBackStackImmediateFlag: MvxPopBackStack.Inclusive);
            }

            // Vehicle-profile and edit-trip maps are hosted inside their parent fragments. Every
            // other phone map goes to the main content.
            if (request != null && request is MvxViewModelInstanceRequest instanceRequest && instanceRequest.ViewModelInstance is MapViewModel mapVm)
            {
                if (mapVm.MapObject.MapContentType == MapContentType.VehicleProfile)
                {
                    // With no host view-model type, the fragment is placed by its host view type,
                    // in the tabContentFrame of an existing NavigationFragment.
                    return new MvxFragmentPresentationAttribute(null, Resource.Id.tabContentFrame, false, fragmentHostViewType: typeof(NavigationFragment), popBackStackImmediateFlag: MvxPopBackStack.Inclusive);
                }
                else if (mapVm.MapObject.MapContentType == MapContentType.EditTrip)
                {
                    return new MvxFragmentPresentationAttribute(null, Resource.Id.edittrip_container, false, fragmentHostViewType: typeof(EditTripFragment), popBackStackImmediateFlag: MvxPopBackStack.Inclusive);
                }
            }

            // Reached for null requests, for requests that only name the type, and for
            // MapViewModel instances whose content type is neither VehicleProfile nor EditTrip.
            return new MvxFragmentPresentationAttribute(typeof(Core.ViewModels.Navigation.NavigationContainerViewModel), Resource.Id.content_frame, true, popBackStackImmediateFlag: MvxPopBackStack.Inclusive);
        }

        /// <summary>
        /// Progress bar found in the toolbar by OnCreateView. Its visibility follows
        /// IsShowingNetworkActivity through SetupBindings, and HandleBack hides it on every back
        /// press.
        /// </summary>
        public ProgressBar ProgressIndicator { get; private set; }

        /// <summary>
        /// False only for edit-trip content. Every other map lets the base class bind the title.
        /// </summary>
        protected override bool CanBindTitle => ViewModel.MapObject.MapContentType != MapContentType.EditTrip;

        /// <summary>
        /// The order of steps matters. The root view must exist before SetupMap and the banner
        /// lookups search it, and the map-ready command and bindings must be in place before
        /// Initialize. The view-model callbacks are assigned again for each new view, so they use
        /// this view's map.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base class inflates FragmentLayoutId, and every FindViewById below searches this
            // root.
            _view = base.OnCreateView(inflater, container, savedInstanceState);
            _bindingSet = null;
            if (this.IsTablet())
            {
                // On tablets the toolbar lives in the activity's app bar, not in this fragment's
                // layout. The progress bar lookup below depends on this.
                Toolbar = Activity.FindViewById<AppBarLayout>(Resource.Id.layout_main_appbar).FindViewById<Toolbar>(Resource.Id.toolbar_maps);
            }
            ProgressIndicator = Toolbar.FindViewById<ProgressBar>(Resource.Id.maps_progress);
            // SetupMap creates _map and _mapAdapter, which SetupBindings and Initialize below both
            // need.
            SetupMap();
            // The view model calls these three delegates for screen-based answers: whether two
            // pins overlap, the visible latitude and longitude box, and the map's diagonal in dp.
            // Each one moves its work onto the UI thread itself, so callers need not be on it.
            ViewModel.ShouldCluster = ShouldClusterPin;
            ViewModel.MapBounds = GetMapBoundsAsync;
            ViewModel.DiagonalSize = GetDiagonalSizeAsync;
            // These three banner views are bound in SetupBindings, so they must be found before it
            // runs.
            _subscriptionManagementBanner = _view.FindViewById<LinearLayout>(Resource.Id.subscription_management_banner);
            _bannerTopText = _view.FindViewById<TextView>(Resource.Id.banner_top_text);
            _bannerBottomText = _view.FindViewById<TextView>(Resource.Id.banner_bottom_text);
            // MapReady is assigned before Initialize so the ready callback is already wired when
            // the map reports ready.
            _map.MapReady = MapReadyCommand;

            SetupBindings();

            // Initialize receives the adapter built in SetupMap. Readiness arrives later through
            // MapReadyCommand, which leads to OnMapReady.
            _map.Initialize(Activity, _mapAdapter);

            return _view;
        }

        /// <summary>
        /// Finds the bindable map view in the inflated layout and wraps it in a MapAdapter. The
        /// adapter's markers use the activity to build icons on the UI thread. Rotation and tilt
        /// gestures are off, so users can only pan and zoom, and each such move ends in CameraIdle.
        /// </summary>
        public void SetupMap()
        {
            _map = _view.FindViewById<MvxBindingMapView>(Resource.Id.map);
            _mapAdapter = new MapAdapter(_map, Activity);
            _map.RotateGesturesEnabled = false;
            _map.TiltGesturesEnabled = false;
            _map.ScrollGesturesEnabled = true;
            _map.ZoomControlsEnabled = true;
            _map.ZoomGesturesEnabled = true;
        }

        /// <summary>
        /// Binds fragment properties, the map view and the banner views to the view model. Binding
        /// an interaction property runs its setter, which subscribes the matching handler, so the
        /// view model's interactions reach this fragment only once Apply has run.
        /// </summary>
        void SetupBindings()
        {
            // The binding set is created once per view. OnCreateView resets it to null so a
            // recreated view binds again.
            if (_bindingSet == null)
            {
                _bindingSet = this.CreateBindingSet<MapFragment, MapViewModel>();

                // MapProgress refreshes an open favourite panel when it changes, so both the panel
                // and the progress bar follow network activity.
                _bindingSet.Bind(this).For(v => v.MapProgress).To(vm => vm.IsShowingNetworkActivity);
                _bindingSet.Bind(ProgressIndicator).For(v => v.BindVisible()).To(vm => vm.IsShowingNetworkActivity);

                _bindingSet.Bind(this).For(v => v.ToolsInteraction).To(vm => vm.ToolsInteraction);
                _bindingSet.Bind(this).For(v => v.EmailContentReady).To(vm => vm.EmailContentReady);

                // The map's location layer follows ShowUserLocation. Marker and map taps go
                // straight to view-model commands with no fragment code in between.
                _bindingSet.Bind(_map).For(v => v.MyLocationEnabled).To(vm => vm.ShowUserLocation);
                _bindingSet.Bind(_map).For(v => v.MarkerClick).To(vm => vm.ItemSelectedCommand);
                _bindingSet.Bind(_map).For(v => v.MapClick).To(vm => vm.MapClickedCommand);
                _bindingSet.Bind(this).For(v => v.MapViewType).To(vm => vm.MapViewType);
                _bindingSet.Bind(this).For(v => v.CenterInteraction).To(vm => vm.CenterInteraction);
                _bindingSet.Bind(this).For(v => v.OpenDialogInteraction).To(vm => vm.OpenDialogInteraction);
                _bindingSet.Bind(this).For(v => v.CloseDialogInteraction).To(vm => vm.CloseDialogInteraction);
                _bindingSet.Bind(this).For(v => v.ShareInteraction).To(vm => vm.ShareInteraction);
                _bindingSet.Bind(this).For(v => v.ResetBindingsInteraction).To(vm => vm.ResetBindingsInteraction);

                _bindingSet.Bind(_bannerTopText).To(vm => vm.SubscriptionBannerTopText);
                _bindingSet.Bind(_bannerBottomText).To(vm => vm.SubscriptionBannerBottomText);
                _bindingSet.Bind(_subscriptionManagementBanner).For(v => v.BindVisible()).To(vm => vm.DisplaySubscriptionBanner);
                // The banner colours come from SubscriptionState through converters. Both text
                // views use the same converter type, so their colours match.
                _bindingSet.Bind(_subscriptionManagementBanner).For(c => c.BindBackgroundColor()).To(vm => vm.SubscriptionState).WithConversion(new SubscriptionBannerBackgroundColorConverter());
                _bindingSet.Bind(_bannerTopText).For(c => c.BindTextColor()).To(vm => vm.SubscriptionState).WithConversion(new SubscriptionBannerTextColorConverter());
                _bindingSet.Bind(_bannerBottomText).For(c => c.BindTextColor()).To(vm => vm.SubscriptionState).WithConversion(new SubscriptionBannerTextColorConverter());
                // A subscription state missing from this dictionary (a paying, trial or trial-expired
                // account) falls back to showing the annotations.
                _bindingSet.Bind(_map).For(c => c.AnnotationsVisible)
                           .To(vm => vm.SubscriptionState)
                           .WithDictionaryConversion(new Dictionary<SubscriptionState, bool>()
                           {
                               { SubscriptionState.Unlicensed, true },
                               { SubscriptionState.ReadOnly, true },
                               { SubscriptionState.Expired, false },
                           }, true);
                // Apply pushes the current view-model values, which runs the interaction setters
                // and the MapViewType setter with those values.
                _bindingSet.Apply();
            }
        }

        /// <summary>
        /// Every interaction property here follows the same pattern: the handler is detached from
        /// the old interaction and attached to the new one, so a rebind never leaves two
        /// subscriptions. The new value must be non-null, because the handler is attached to it
        /// unconditionally.
        /// </summary>
        public MvxInteraction ResetBindingsInteraction
        {
            get => _resetBindingsInteraction;
            set
            {
                if (_resetBindingsInteraction != null)
                {
                    _resetBindingsInteraction.Requested -= OnResetBindingsInteractionRequested;
                }
                _resetBindingsInteraction = value;
                _resetBindingsInteraction.Requested += OnResetBindingsInteractionRequested;
            }
        }

        /// <summary>
        /// Runs each time the view model raises ResetBindingsInteraction. Only bindings tagged with
        /// the fragment's name are cleared and rebuilt, so the ones made in SetupBindings stay in
        /// place. The three adapter bindings are applied one at a time, so their order decides
        /// which adapter setter runs first.
        /// </summary>
        void OnResetBindingsInteractionRequested(object sender, EventArgs e)
        {
            // Bindings are rebuilt only after the map is ready, because the adapter's setters do
            // nothing until MapView.IsReady is true.
            if (ViewModel.MapReady)
            {
                // The old keyed bindings are cleared first so the adapter is not bound twice to
                // stale sources.
                this.ClearBindings(nameof(MapFragment));

                //Bind Map Overlay Color First
                _bindingSet
                 .Bind(_mapAdapter)
                 .For(v => v.BindMapOverlayColor())
                 .To(vm => vm.Instance)
                 .WithClearBindingKey(nameof(MapFragment))
                 .Apply();

                // This binding runs after the overlay colour binding, so trail polylines pick up
                // the current OverlayColor when they are built.
                _bindingSet
                 .Bind(_mapAdapter)
                 .For("AndroidAnnotationSource")
                 .To(vm => vm.ContextViewModel.MapSource)
                 .WithClearBindingKey(nameof(MapFragment))
                 .Apply();

                // OverlaySource is bound last because MapAdapter's setter clears and redraws every
                // overlay. Trails are coloured with whatever OverlayColor holds at that moment.
                _bindingSet
                 .Bind(_mapAdapter)
                 .For(v => v.OverlaySource)
                 .To((MapViewModel vm) => vm.ContextViewModel.OverlaySource)
                 .WithClearBindingKey(nameof(MapFragment))
                 .Apply();
            }
        }

        /// <summary>
        /// Created on first read and cached, so OnCreateView passes the same command to the map for
        /// each recreated view.
        /// </summary>
        public IMvxCommand MapReadyCommand => _mapReadyCommand ?? (_mapReadyCommand = new MvxCommand(OnMapReady));

        /// <summary>
        /// Camera handlers are attached before the view model's map-ready command runs, so any
        /// camera move it starts in response already reaches CameraIdle. SetMapViewType reapplies
        /// the bound map type now that the map is ready.
        /// </summary>
        void OnMapReady()
        {
            _map.GoogleMap.CameraIdle += CameraIdle;
            _map.GoogleMap.CameraMoveStarted += CameraMoveStarted;
            SetMapViewType();
            ViewModel.MapReadyCommand.Execute();
        }

        /// <summary>
        /// OnResume is passed to the map view without the GoogleMap check that the other lifecycle
        /// methods use. Each resume also makes the map visible and marks the DrawMap tab as active.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            _map.OnResume();
            _map.Visibility = ViewStates.Visible;

            this.SetActiveTab(TabRoute.DrawMap);

        }

        public override void OnPause()
        {
            // MapView lifecycle calls are forwarded only once GoogleMap exists.
            if (_map?.GoogleMap != null)
            {
                _map?.OnPause();
            }
            base.OnPause();
        }

        public override void OnDestroy()
        {
            if (_map?.GoogleMap != null)
            {
                _map?.OnDestroy();
            }
            base.OnDestroy();
        }

        /// <summary>
        /// The base class runs first, then the map view, which is the reverse of the order in
        /// OnPause.
        /// </summary>
        public override void OnLowMemory()
        {
            base.OnLowMemory();

            if (_map?.GoogleMap != null)
            {
                _map.OnLowMemory();
            }
        }

        /// <summary>
        /// The map view writes its own state into the same bundle, after the base class.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (_map?.GoogleMap != null)
            {
                _map?.OnSaveInstanceState(outState);
            }
        }

        /// <summary>
        /// Starts at 0, which SetMapViewType treats as the normal map type.
        /// </summary>
        int _mapViewType;

        /// <summary>
        /// Bound to MapViewModel.MapViewType. For example, setting 1 switches to satellite, setting
        /// 1 again does nothing, and then setting 2 switches to hybrid.
        /// </summary>
        public int MapViewType
        {
            get => _mapViewType;
            set
            {
                // Re-setting the same value is ignored, so the map type is not reapplied.
                if (_mapViewType == value)
                {
                    return;
                }

                _mapViewType = value;
                SetMapViewType();
            }
        }

        /// <summary>
        /// Values 0, 1 and 2 select normal, satellite and hybrid. Any other value leaves the map
        /// type unchanged.
        /// </summary>
        public void SetMapViewType()
        {
            switch (_mapViewType)
            {
                case 0:
                    _map.MapType = GoogleMap.MapTypeNormal;
                    break;
                case 1:
                    _map.MapType = GoogleMap.MapTypeSatellite;
                    break;
                case 2:
                    _map.MapType = GoogleMap.MapTypeHybrid;
                    break;
            }
        }

        public bool IsFollowing { get; set; }

        bool _mapProgress;
        /// <summary>
        /// Bound to IsShowingNetworkActivity. Only a visible FavouriteFragment is refreshed, and
        /// other panel types ignore the change.
        /// </summary>
        public bool MapProgress
        {
            get => _mapProgress;
            set
            {
                _mapProgress = value;
                //Ensure any open dialog remains up to date
                if (_dialogFragment != null && _dialogFragment.IsVisible)
                {
                    switch (_dialogFragment)
                    {
                        case FavouriteFragment favFrag:
                            // The open panel's favourite is looked up again by FavId in the
                            // favourites context's list, so the panel receives the current object.
                            // If none matches, null is passed to UpdateBindings.
                            var item = (ViewModel.ContextViewModel as FavouritesMapViewModel).FavouriteList.FirstOrDefault(f => f.FavouriteId == favFrag.FavId);
                            favFrag.UpdateBindings(item);
                            break;
                    }
                }
            }
        }

        MvxInteraction _centerInteraction;
        public MvxInteraction CenterInteraction
        {
            get => _centerInteraction;
            set
            {
                if (_centerInteraction != null)
                {
                    _centerInteraction.Requested -= OnCenterInteractionRequested;
                }
                _centerInteraction = value;
                _centerInteraction.Requested += OnCenterInteractionRequested;
            }
        }

        /// <summary>
        /// Picks one framing rule, and the first match wins. A trip context fits all valid
        /// positions. Otherwise a share with a selection frames that item or trail, an active trail
        /// fits its points plus the followed item, a followed item is centred, a single located
        /// item is zoomed to, and several located items are fitted. Every branch sets _isAutoMoving
        /// and reports the end through MapCameraAutoMoveCompletedCommand. A trip context with no
        /// valid positions, or a case where no branch matches, leaves the camera where it is.
        /// </summary>
        void OnCenterInteractionRequested(object sender, EventArgs e)
        {
            // Centring runs only once the view is laid out and ready, because NewLatLngBounds
            // needs the map's size. An expired subscription never moves the camera.
            if (_map.IsLaidOut && _map.IsReady && ViewModel.SubscriptionState != SubscriptionState.Expired)
            {
                if (_map.GoogleMap == null)
                {
                    // The map is not created yet, so it is initialised here and no centring
                    // happens on this request.
                    _map.Initialize(Activity, _mapAdapter);
                }
                else
                {
                    // Each branch fills this builder before calling Build, and Build needs at
                    // least one included point.
                    var latLngBounds = new LatLngBounds.Builder();

                    if (ViewModel.ContextViewModel is TripMapViewModel)
                    {
                        // Only positions whose location passes Utility.IsValidLatLng are fitted. A
                        // null context or position list gives null, which fails the count check
                        // below.
                        var positions = (ViewModel.ContextViewModel as TripMapViewModel)?.PositionList?.Where(item => item.Location != null && Utility.IsValidLatLng(item.Location.Latitude, item.Location.Longitude)).ToList();

                        if (positions?.Count > 0)
                        {
                            foreach (var position in positions)
                            {
                                latLngBounds.Include(position.Location.ToLatLng());
                            }
                            // This flag tells CameraIdle to skip the cluster reassessment that the
                            // coming programmatic move would cause.
                            _isAutoMoving = true;
                            //Zoom to fit all markers on the screen
                            if (_isSharing)
                            {
                                // While sharing, the screenshot is taken only after the camera
                                // finishes moving, so it shows the fitted bounds. The sharing flag
                                // is cleared afterwards.
                                Activity.RunOnUiThread(() => _map.GoogleMap?.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(latLngBounds.Build(), 100), new MapScrollEnd(async () =>
                                {
                                    // Here the screenshot comes first, followed by the flag reset
                                    // and the completion command. The selected-item branches below
                                    // run the completion command before the screenshot.
                                    await TakeScreenShotAsync();
                                    _isSharing = false;
                                    ViewModel.MapCameraAutoMoveCompletedCommand.Execute();
                                })));
                            }
                            else
                            {
                                // The 100 passed to NewLatLngBounds is padding in pixels, kept
                                // between the outermost points and the map edge.
                                Activity.RunOnUiThread(() => _map.GoogleMap?.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(latLngBounds.Build(), 100), new MapScrollEnd(() => ViewModel.MapCameraAutoMoveCompletedCommand.Execute())));
                            }
                            return;
                        }
                    }
                    else
                    {
                        // Computed before any branch is chosen, but only the last two branches use
                        // it. Items without a valid location are ignored, so a source with one
                        // valid and two invalid items takes the single-item branch.
                        var locatedItems = ViewModel.ContextViewModel?.MapSource?.Where(item => item.Location != null && Utility.IsValidLatLng(item.Location.Latitude, item.Location.Longitude)).ToList();
                        // Sharing with a selected item frames that item, or its trail, rather than
                        // the whole map source.
                        if (_isSharing && ViewModel.SelectedItem != null)
                        {
                            // Progress is shown only in this selected-item share path.
                            // OnSnapshotReady, or a denied storage permission, turns it off again.
                            ViewModel.IsShowingNetworkActivity = true;
                            if (ViewModel.SelectedItem is TrailPositionViewModel)
                            {
                                // This assumes the favourites context has a TrailOverlay. If none
                                // exists, FirstOrDefault yields null and the loop throws.
                                foreach (var position in ((ViewModel.ContextViewModel as FavouritesMapViewModel).OverlaySource.FirstOrDefault(x => x is TrailOverlay) as TrailOverlay).Points)
                                {
                                    latLngBounds.Include(position.Location.ToLatLng());
                                }
                                _isAutoMoving = true;
                                //Zoom to fit the selected trail position screen
                                Activity.RunOnUiThread(() => _map.GoogleMap?.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(latLngBounds.Build(), 100), new MapScrollEnd(async () =>
                                {
                                    _isSharing = false;
                                    ViewModel.MapCameraAutoMoveCompletedCommand.Execute();
                                    await TakeScreenShotAsync();
                                })));
                            }
                            else
                            {
                                _isAutoMoving = true;
                                // NewLatLng keeps the current zoom, so a shared item that is not a
                                // trail point is centred without zooming.
                                Activity.RunOnUiThread(() => _map.GoogleMap?.AnimateCamera(CameraUpdateFactory.NewLatLng(ViewModel.SelectedItem.Location.ToLatLng()), new MapScrollEnd(async () =>
                                {
                                    _isSharing = false;
                                    ViewModel.MapCameraAutoMoveCompletedCommand.Execute();
                                    await TakeScreenShotAsync();
                                })));
                            }
                        }
                        else if (ViewModel.ActiveTrail != null && (ViewModel.ContextViewModel as FavouritesMapViewModel).OverlaySource.FirstOrDefault(x => x is TrailOverlay) is TrailOverlay trailOverlay && trailOverlay.Points.Count > 0)
                        {
                            // With an active trail that has points, the camera fits the trail and
                            // the followed item together, so both stay on screen.
                            foreach (var position in trailOverlay.Points)
                            {
                                latLngBounds.Include(position.Location.ToLatLng());
                            }
                            if (ViewModel.Followed != null)
                            {
                                latLngBounds.Include(ViewModel.Followed.Location.ToLatLng());
                            }
                            _isAutoMoving = true;
                            //Zoom to fit all markers on the screen
                            Activity.RunOnUiThread(() => _map.GoogleMap?.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(latLngBounds.Build(), 100), new MapScrollEnd(() => ViewModel.MapCameraAutoMoveCompletedCommand.Execute())));
                        }
                        else if (ViewModel.Followed != null)
                        {
                            // This guard stops repeated centre requests from stacking animations
                            // while one is already moving to the followed item. The flag is reset
                            // in the animation's completion callback.
                            if (!_isCenteringOnFollowed)
                            {
                                _isCenteringOnFollowed = true;
                                _isAutoMoving = true;

                                // When clustering is on, the current zoom is kept. Otherwise the
                                // camera zooms to 16.9 on the followed item.
                                if (ViewModel.AllowClustering)
                                {
                                    Activity.RunOnUiThread(() => _map.GoogleMap?.AnimateCamera(CameraUpdateFactory.NewLatLng(ViewModel.Followed.Location.ToLatLng()), new MapScrollEnd(() => { _isCenteringOnFollowed = false; ViewModel.MapCameraAutoMoveCompletedCommand.Execute(); })));
                                }
                                else
                                {
                                    Activity.RunOnUiThread(() => _map.GoogleMap?.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(ViewModel.Followed.Location.ToLatLng(), 16.9f), new MapScrollEnd(() => { _isCenteringOnFollowed = false; ViewModel.MapCameraAutoMoveCompletedCommand.Execute(); })));
                                }
                            }
                        }
                        else if (locatedItems?.Count == 1)
                        {
                            // A single located item is centred at a fixed zoom of 16.9 instead of
                            // being fitted as bounds. One vehicle therefore always ends at that
                            // zoom, whatever the zoom was before.
                            _isAutoMoving = true;
                            Activity.RunOnUiThread(() => _map.GoogleMap?.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(locatedItems.First().Location.ToLatLng(), 16.9f), new MapScrollEnd(() => ViewModel.MapCameraAutoMoveCompletedCommand.Execute())));
                        }
                        else if (locatedItems?.Count > 0)
                        {
                            // Reached with two or more located items. All of them are fitted, not
                            // only those already in view.
                            foreach (var position in locatedItems)
                            {
                                latLngBounds.Include(position.Location.ToLatLng());
                            }
                            _isAutoMoving = true;
                            //Zoom to fit all markers on the screen
                            Activity.RunOnUiThread(() => _map.GoogleMap?.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(latLngBounds.Build(), 100), new MapScrollEnd(() => ViewModel.MapCameraAutoMoveCompletedCommand.Execute())));
                        }
                    }
                }
            }
        }

        IMvxInteraction _toolsInteraction;
        public IMvxInteraction ToolsInteraction
        {
            get => _toolsInteraction;
            set
            {
                if (_toolsInteraction != null)
                {
                    _toolsInteraction.Requested -= OnToolsInteractionRequested;
                }
                _toolsInteraction = value;
                _toolsInteraction.Requested += OnToolsInteractionRequested;
            }
        }

        /// <summary>
        /// Vibrates, then shows the tools dialog through the child fragment manager, so the dialog
        /// belongs to this fragment. The dialog receives this fragment and the same view-model
        /// instance.
        /// </summary>
        void OnToolsInteractionRequested(object sender, EventArgs e)
        {
            ViewModel.UserInteraction.Vibrate();
            MapToolsFragment fragment = new MapToolsFragment(this)
            {
                ViewModel = ViewModel
            };
            // No frame and a translucent, title-less theme, so the map shows behind the tools.
            fragment.SetStyle(AndroidX.Fragment.App.DialogFragment.StyleNoFrame, Android.Resource.Style.ThemeTranslucentNoTitleBar);
            fragment.Show(ChildFragmentManager, "maptools_fragment");
        }

        MvxInteraction _shareInteraction;
        public MvxInteraction ShareInteraction
        {
            get => _shareInteraction;
            set
            {
                if (_shareInteraction != null)
                {
                    _shareInteraction.Requested -= OnShareInteractionRequested;
                }
                _shareInteraction = value;
                _shareInteraction.Requested += OnShareInteractionRequested;
            }
        }

        /// <summary>
        /// Sharing reuses the centring rules, so their guards apply as well. If the view is not
        /// laid out, the map is not ready or the subscription has expired, neither a camera move
        /// nor a screenshot happens.
        /// </summary>
        void OnShareInteractionRequested(object sender, EventArgs e)
        {
            // Setting this flag routes the next centring call down the screenshot path.
            _isSharing = true;
            OnCenterInteractionRequested(sender, e);
        }

        /// <summary>
        /// Runs when GoogleMap reports that the camera has stopped. For example, a centre request
        /// sets _isAutoMoving and the animation ends. This handler then clears the flag and records
        /// the zoom without reassessing, and a later user pan reaches the last two lines and
        /// reassesses clusters and trail.
        /// </summary>
        void CameraIdle(object s, EventArgs e)
        {
            // The first idle after map-ready centring is consumed here and always reassesses. This
            // check must run before the auto-move check, or that check would swallow it.
            if (ViewModel.MapReadyCentering)
            {
                ViewModel.MapReadyCentering = false;
                // The zoom is saved on every idle path so it always reflects the camera's latest
                // resting state.
                _mapZoom = _map.GoogleMap.CameraPosition.Zoom;
                ViewModel.ReassessClustersAndTrailCommand.Execute();
                return;
            }

            // Camera moves started by code, or an empty map, only record the zoom. Only user moves
            // reassess clusters, so an automatic centre does not trigger re-clustering.
            if (_isAutoMoving || ViewModel.ContextViewModel.MapSource.Count == 0)
            {
                _isAutoMoving = false;
                _mapZoom = _map.GoogleMap.CameraPosition.Zoom;
                return;
            }
            _mapZoom = _map.GoogleMap.CameraPosition.Zoom;
            ViewModel.ReassessClustersAndTrailCommand.Execute();
        }

        void CameraMoveStarted(object s, EventArgs e)
        {
            // Any camera move, whether by gesture or by code, stops auto-recentring.
            ViewModel.StopAutoRecenterCommand.Execute();
        }

        MvxInteraction _openDialogInteraction;
        public MvxInteraction OpenDialogInteraction
        {
            get => _openDialogInteraction;
            set
            {
                if (_openDialogInteraction != null)
                {
                    _openDialogInteraction.Requested -= ShowPointOfInterest;
                }

                _openDialogInteraction = value;
                _openDialogInteraction.Requested += ShowPointOfInterest;
            }
        }

        /// <summary>
        /// Opens one panel in the activity's map_overlay container, chosen by the selected item's
        /// type. A favourite or cluster gives FavouriteFragment, a trail position gives
        /// TrailPositionFragment, a position gives TripFragment, and a trip event gives
        /// TripEventFragment. Each panel uses Replace, so a new one takes the place of the previous
        /// one, and all use the same slide animations.
        /// </summary>
        public void ShowPointOfInterest(object s, EventArgs e)
        {
            // The selected item is taken from the source's IsSelected flag. No dialog opens in
            // edit-trip mode.
            ViewModel.SelectedItem = ViewModel.ContextViewModel.MapSource.FirstOrDefault(x => x.IsSelected);

            if (ViewModel.SelectedItem != null && ViewModel.MapObject.MapContentType != MapContentType.EditTrip)
            {
                // Panels go through the activity's fragment manager, not this fragment's child
                // manager. HandleBack likewise looks up the overlay on the activity.
                var transaction = Activity.SupportFragmentManager.BeginTransaction();

                if (ViewModel.SelectedItem is FavouriteViewModel || ViewModel.SelectedItem is ClusterViewModel)
                {
                    FavouriteViewModel favourite;
                    if (ViewModel.SelectedItem is ClusterViewModel cluster)
                    {
                        // A cluster opens the panel for its first clustered favourite.
                        favourite = cluster.ClusteredAnnotations.FirstOrDefault();
                    }
                    else
                    {
                        favourite = ViewModel.SelectedItem as FavouriteViewModel;
                    }

                    // Stored in _dialogFragment so MapProgress and ClosePointOfInterest can reach
                    // it. A cluster with no clustered annotations gives a null favourite here.
                    _dialogFragment = new FavouriteFragment { DataContext = favourite };
                    // The four animations are enter, exit, pop-enter and pop-exit, and the same
                    // pair serves both directions.
                    transaction.SetCustomAnimations(Resource.Animation.push_left_in_fragment, Resource.Animation.push_left_out_fragment, Resource.Animation.push_left_in_fragment, Resource.Animation.push_left_out_fragment);
                    transaction.Replace(Resource.Id.map_overlay, _dialogFragment);
                    transaction.Commit();
                }
                else if (ViewModel.SelectedItem is TrailPositionViewModel trailPosition)
                {
                    transaction = Activity.SupportFragmentManager.BeginTransaction();
                    _dialogFragment = new TrailPositionFragment { DataContext = trailPosition };
                    transaction.SetCustomAnimations(Resource.Animation.push_left_in_fragment, Resource.Animation.push_left_out_fragment, Resource.Animation.push_left_in_fragment, Resource.Animation.push_left_out_fragment);
                    transaction.Replace(Resource.Id.map_overlay, _dialogFragment);
                    transaction.Commit();
                }
                else if (ViewModel.SelectedItem is PositionViewModel position)
                {
                    // In trip content the tapped position's trip becomes the selected trip, which
                    // the panel below then shows.
                    if (ViewModel.MapObject.MapContentType == MapContentType.Trip)
                    {
                        (ViewModel.ContextViewModel as TripMapViewModel).SelectedTrip = position.Trip;
                    }
                    if (position.Trip != null)
                    {
                        // ShareInfo is rebuilt for the tapped trip so a later share describes it.
                        // A position without a trip keeps the earlier ShareInfo.
                        ViewModel.ShareInfo = ViewModel.CreateMapObject(position.Trip);
                    }

                    transaction = Activity.SupportFragmentManager.BeginTransaction();
                    // The panel shows the context's SelectedTrip. Outside trip content this relies
                    // on the context already being a TripMapViewModel.
                    _dialogFragment = new TripFragment { DataContext = (ViewModel.ContextViewModel as TripMapViewModel).SelectedTrip };
                    transaction.SetCustomAnimations(Resource.Animation.push_left_in_fragment, Resource.Animation.push_left_out_fragment, Resource.Animation.push_left_in_fragment, Resource.Animation.push_left_out_fragment);
                    transaction.Replace(Resource.Id.map_overlay, _dialogFragment);
                    transaction.Commit();
                }
                else if (ViewModel.SelectedItem is TripEventViewModel tripEvent)
                {
                    // A trip event opens a panel only when the context implements
                    // IEventMapContextViewModel. Otherwise SelectedItem stays set and no panel
                    // opens.
                    if (ViewModel.ContextViewModel is IEventMapContextViewModel eventMapContextViewModel)
                    {
                        eventMapContextViewModel.SelectedEvent = tripEvent;

                        transaction = Activity.SupportFragmentManager.BeginTransaction();
                        _dialogFragment = new TripEventFragment { DataContext = eventMapContextViewModel.SelectedEvent };
                        transaction.SetCustomAnimations(Resource.Animation.push_left_in_fragment, Resource.Animation.push_left_out_fragment, Resource.Animation.push_left_in_fragment, Resource.Animation.push_left_out_fragment);
                        transaction.Replace(Resource.Id.map_overlay, _dialogFragment);
                        transaction.Commit();
                    }
                }
            }
        }

        MvxInteraction _closeDialogInteraction;
        public MvxInteraction CloseDialogInteraction
        {
            get => _closeDialogInteraction;
            set
            {
                if (_closeDialogInteraction != null)
                {
                    _closeDialogInteraction.Requested -= ClosePointOfInterest;
                }

                _closeDialogInteraction = value;
                _closeDialogInteraction.Requested += ClosePointOfInterest;
            }
        }

        /// <summary>
        /// Removes the tracked panel through the activity's fragment manager, the same manager
        /// ShowPointOfInterest used to add it.
        /// </summary>
        public void ClosePointOfInterest(object s, EventArgs e)
        {
            // Nothing is closed when no dialog is tracked. Otherwise the selection is cleared
            // along with the dialog.
            if (_dialogFragment != null)
            {
                var transaction = Activity.SupportFragmentManager.BeginTransaction();

                transaction.Remove(_dialogFragment);
                transaction.Commit();

                _dialogFragment = null;
                ViewModel.SelectedItem = null;
            }
        }

        /// <summary>
        /// Reads the live map setting, and returns false before the view or the GoogleMap exists.
        /// </summary>
        public bool GetMyLocationEnabled()
        {
            return _map?.GoogleMap?.MyLocationEnabled ?? false;
        }

        /// <summary>
        /// Each of the two settings negates its own current value, so they stay in step only if
        /// they start equal. GoogleMap must already exist. Auto-recentring is stopped on every
        /// toggle, whether it turns the location on or off.
        /// </summary>
        public void ToggleShowMyPosition()
        {
            _map.GoogleMap.UiSettings.MyLocationButtonEnabled = !_map.GoogleMap.UiSettings.MyLocationButtonEnabled;
            _map.GoogleMap.MyLocationEnabled = !_map.GoogleMap.MyLocationEnabled;
            ViewModel.StopAutoRecenterCommand.Execute();

            if (_map.GoogleMap.MyLocationEnabled)
            {
                // The criteria ask for medium accuracy and medium power use, and the true flag
                // limits the choice to providers that are enabled.
                var locationManager = (LocationManager)Activity.GetSystemService(Context.LocationService);
                Criteria locationCriteria = new Criteria();
                locationCriteria.Accuracy = Accuracy.Medium;
                locationCriteria.PowerRequirement = Power.Medium;
                // The best enabled provider is used. If there is no provider or no last fix, the
                // location is toggled without moving the camera.
                var locationProvider = locationManager.GetBestProvider(locationCriteria, true);

                if (locationProvider != null)
                {
                    var currentLocation = locationManager.GetLastKnownLocation(locationProvider);

                    if (currentLocation != null)
                    {
                        // Zoom 14 is used when jumping to the user's own location. Clusters are
                        // reassessed after the move because CameraIdle does not see it as a user
                        // move.
                        _map.GoogleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(currentLocation.Latitude, currentLocation.Longitude), 14.0f),
                            new MapScrollEnd(() => ViewModel.ReassessClustersAndTrailCommand.Execute()));
                    }
                }
            }
        }

        /// <summary>
        /// Called by GoogleMap.Snapshot from TakeScreenShotAsync. Builds the share image, saves it,
        /// passes its path to ShareInfo, starts the share, and resets selection and progress. Each
        /// share overwrites the same file, so only the latest screenshot is kept.
        /// </summary>
        public void OnSnapshotReady(Bitmap mapBitmap)
        {
            // The view's drawing cache holds overlays such as markers and panels. It is drawn over
            // the map snapshot, since the map snapshot alone lacks them.
            _view.DrawingCacheEnabled = true;
            var viewBitmap = _view.GetDrawingCache(true);
            // The combined bitmap takes the fragment view's size and pixel format. The map bitmap
            // goes at its top-left corner, unscaled.
            var mapSnapshot = Bitmap.CreateBitmap(viewBitmap.Width, viewBitmap.Height, viewBitmap.GetConfig());
            var canvas = new Canvas(mapSnapshot);
            canvas.DrawBitmap(mapBitmap, new Matrix(), null);
            canvas.DrawBitmap(viewBitmap, 0f, 0f, null);
            // Uses the public Pictures folder. Mkdirs creates it when it is missing and leaves it
            // unchanged otherwise.
            var picturesFolder = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures);
            picturesFolder.Mkdirs();
            //Create a snapshot object for the file path to the png .
            var filePath = System.IO.Path.Combine(picturesFolder.Path, "MapScreenshot.png");

            //If a map already exists replace with new one. Prevents engine permission error
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            //Create and Write a File Stream
            Stream stream = new FileStream(filePath, FileMode.Create);
            // PNG is lossless, so the quality value of 0 has no effect.
            mapSnapshot.Compress(Bitmap.CompressFormat.Png, 0, stream);
            stream.Flush();
            stream.Close();
            mapSnapshot.Dispose();

            //add map snapshot to share info object
            ViewModel.ShareInfo.Attachment = filePath;

            if(ViewModel.ShareInfo.AssociatedName == null)
            {
                // The name falls back first to the selected trip's name, then to the share
                // description. For example, a ShareInfo with no name and no selected trip is named
                // after its description.
                ViewModel.ShareInfo.AssociatedName = ViewModel.SelectedTrip?.AssociatedName ?? ViewModel.ShareInfo.Description;
            }

            //Send the share to the service and prepare email content
            Task.Run(async () =>
            {
                // The share runs on a pool thread and is not awaited, so the lines after it run at
                // once. The email chooser opens separately, when the bound EmailContentReady turns
                // true.
                await ViewModel.DoShareInfoAsync(filePath);
            });

            //Reset the maps phone state
            ViewModel.UnselectAnnotation();
            ViewModel.IsShowingNetworkActivity = false;
        }

        /// <summary>
        /// Sets ViewModel.IsSharing just before requesting the snapshot, and EmailContentReady's
        /// setter clears it in the email step. ConfigureAwait(true) resumes on the captured
        /// context, so Snapshot is requested from the context that started the check.
        /// </summary>
        async Task TakeScreenShotAsync()
        {
            this._isCheckingPermission = true;

            IUserInteraction userInteraction = Mvx.Resolve<IUserInteraction>();
            // The result is keyed by permission, and only the storage entry is read.
            var results = await userInteraction.CheckPermission(new[] { PermissionRequest.NewRequest(Permission.Storage, LanguageResolver.PermissionStorageRationale, LanguageResolver.PermissionStorageRationaleTitle, LanguageResolver.PermissionStorageSettings, LanguageResolver.PermissionStorageTitle) }).ConfigureAwait(true);

            // The snapshot is requested only when storage permission is granted. Otherwise sharing
            // stops without a screenshot.
            if (results[Permission.Storage] == PermissionResponse.Granted)
            {
                ViewModel.IsSharing = true;
                _map.GoogleMap.Snapshot(this);
            }
            else
            {
                ViewModel.IsShowingNetworkActivity = false;
            }

            this._isCheckingPermission = false;
        }

        bool _emailContentReady = false;
        /// <summary>
        /// Bound from the view model. Setting it to true sends the saved screenshot through an
        /// email chooser, and setting it to false does nothing.
        /// </summary>
        public bool EmailContentReady
        {
            get => _emailContentReady;
            set
            {
                _emailContentReady = value;
                if (_emailContentReady)
                {
                    var file = new Java.IO.File(ViewModel.ShareInfo.Attachment);
                    // FileProvider turns the screenshot path into a content URI. The authority is
                    // the package name plus ".provider", and it must match a provider the app
                    // declares.
                    var uri = FileProvider.GetUriForFile(Context, $"{Context.ApplicationContext.PackageName}.provider", file);
                    Intent mailerIntent = new Intent(Intent.ActionSend);
                    // The message/rfc822 type steers the chooser towards email apps. The subject
                    // and body come from ShareInfoViewModel, and the screenshot is attached as the
                    // stream.
                    mailerIntent.SetType("message/rfc822");
                    mailerIntent.PutExtra(Intent.ExtraEmail, "");
                    mailerIntent.PutExtra(Intent.ExtraSubject, ViewModel.ShareInfoViewModel.Subject);
                    mailerIntent.PutExtra(Intent.ExtraText, ViewModel.ShareInfoViewModel.Body);
                    mailerIntent.PutExtra(Intent.ExtraStream, uri);
                    try
                    {
                        StartActivity(Intent.CreateChooser(mailerIntent, "Choose an Email client :"));
                        // The flag is reset only after the chooser starts, and IsSharing is
                        // cleared whether or not that succeeds.
                        ViewModel.EmailContentReady = false;
                    }
                    catch
                    {
                        Android.Util.Log.Error("From: Share Info", "Share info email failed");
                    }
                    finally
                    {
                        ViewModel.IsSharing = false;
                    }
                }
            }
        }

        public override BackState HandleBack()
        {
            //  Hide the progress indicator
            ProgressIndicator.Visibility = ViewStates.Gone;

            // The overlay is looked up on the activity, matching the activity-level transactions
            // in ShowPointOfInterest.
            FrameLayout mapOverlay = Activity.FindViewById<FrameLayout>(Resource.Id.map_overlay);

            // When a detail panel is open, Back closes it instead of leaving the map.
            if (mapOverlay.ChildCount > 0)
            {
                ViewModel.UnselectAnnotation();

                //  Return handled
                return BackState.Handled;
            }

            return base.HandleBack();
        }

        /// <summary>
        /// Compares two annotations in screen pixels. The distances on both axes must be under the
        /// threshold, so pins that are close on one axis but apart on the other stay separate. For
        /// example, with a 31.5 px threshold, dx 20 and dy 40 give false.
        /// </summary>
        public async Task<bool> ShouldClusterPin(IMapAnnotationViewModel model, IMapAnnotationViewModel displayModel)
        {
            bool smallerWidth = false;
            bool smallerHeight = false;

            // The completion source only signals that the UI-thread block has run. The two flags
            // carry the answer out of it.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            Activity.RunOnUiThread(() =>
            {
                if (_map.GoogleMap != null)
                {
                    var projection = _map.GoogleMap.Projection;
                    var modelPoints = projection.ToScreenLocation(model.Location.ToLatLng());
                    var displayModelPoints = projection.ToScreenLocation(displayModel.Location.ToLatLng());
                    // Two pins count as overlapping when their screen distance on both axes is
                    // under 45% of their mean icon size. For example, icons of 60 and 80 px give
                    // (60 + 80) / 2 * 0.45 = 31.5 px.
                    var compareSpace = (ImageHelper.GetDeviceIconBitmapSize(model.IsSelected) + ImageHelper.GetDeviceIconBitmapSize(displayModel.IsSelected)) / 2f * 0.45f;

                    smallerWidth = Math.Abs(modelPoints.X - displayModelPoints.X) < compareSpace;
                    smallerHeight = Math.Abs(modelPoints.Y - displayModelPoints.Y) < compareSpace;
                }

                tcs.SetResult(true);
            });

            // Before the map is created the pins are not compared, so they are not clustered.
            await tcs.Task;

            if (smallerWidth && smallerHeight)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the south-west and north-east corners of the visible region's bounding box, read
        /// on the UI thread because GoogleMap must be used there. The four values start at 0.0 and
        /// are overwritten before the task completes.
        /// </summary>
        public async Task<(double southWestLat, double southWestLon, double northEastLat, double northEastLon)> GetMapBoundsAsync()
        {
            double southWestLat = 0.0;
            double southWestLon = 0.0;
            double northEastLat = 0.0;
            double northEastLon = 0.0;
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            Activity.RunOnUiThread(() =>
            {
                var bounds = _map.GoogleMap.Projection.VisibleRegion.LatLngBounds;
                southWestLat = bounds.Southwest.Latitude;
                southWestLon = bounds.Southwest.Longitude;
                northEastLat = bounds.Northeast.Latitude;
                northEastLon = bounds.Northeast.Longitude;
                tcs.SetResult(true);
            });

            await tcs.Task;

            return (southWestLat, southWestLon, northEastLat, northEastLon);
        }

        /// <summary>
        /// The catch leaves diagonalDp unchanged and SetResult still runs, so callers always get a
        /// value.
        /// </summary>
        public async Task<double> GetDiagonalSizeAsync()
        {
            // 2200 dp is the fallback when the view size cannot be read.
            var diagonalDp = 2200.0;
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            Activity.RunOnUiThread(() =>
            {
                try
                {
                    // The pixel diagonal is divided by the density to get dp. For example, a 1080
                    // × 1920 view gives about 2203 px, or about 734 dp at density 3.
                    var diagonalPx = Math.Sqrt(_map.Width * _map.Width + _map.Height * _map.Height);
                    diagonalDp = diagonalPx / Resources.DisplayMetrics.Density;
                }
                catch { }

                tcs.SetResult(true);
            });

            await tcs.Task;

            return diagonalDp;
        }

        #region MapAdapter

        /// <summary>
        /// Connects the bindable sources to the Google map. It keeps its own lists of overlay
        /// shapes and markers, each tagged with an AnnotationTag that points back at the bound
        /// item. A later source change or removal can then find the right map object.
        /// </summary>
        public class MapAdapter : MvxBindingMapViewAdapter
        {
            Activity _activity;
            BindingMapView _mapView;
            /// <summary>
            /// The last overlay source set, kept even when the map was not ready to draw it.
            /// </summary>
            IEnumerable<IBindingMapOverlay> _overlaySource;
            /// <summary>
            /// The shapes currently on the map for the overlay source. ClearOverlays empties this
            /// list.
            /// </summary>
            List<Java.Lang.Object> _overlayList = new List<Java.Lang.Object>();
            public MapAdapter(BindingMapView mapView, Activity activity) : base(mapView)
            {
                _activity = activity;
                _mapView = mapView;
            }

            public override IEnumerable<IBindingMapOverlay> OverlaySource
            {
                get => _overlaySource;

                set
                {
                    _overlaySource = value;

                    // Overlays are redrawn only when annotations are visible and the map is ready.
                    // Otherwise only the source is stored.
                    if (MapView.AnnotationsVisible && MapView.IsReady)
                    {
                        // Each redraw starts by removing every previously drawn shape, so a source
                        // that shrinks leaves no old shapes behind.
                        ClearOverlays();

                        if (OverlaySource != null)
                        {
                            for (int i = 0; i < OverlaySource.Count(); i++)
                            {
                                var overlay = OverlaySource.ElementAt(i);
                                if (overlay != null)
                                {
                                    var javaObject = AddBindingMapOverlay(overlay);

                                    if (javaObject != null)
                                    {
                                        var overlayObject = AddOverlay(javaObject);
                                        // Each added overlay is tracked so ClearOverlays can
                                        // remove it on the next source change.
                                        _overlayList.Add(overlayObject);

                                        if (overlayObject is Circle circle)
                                        {
                                            // The tag links the map shape back to its binding
                                            // overlay.
                                            circle.Tag = new AnnotationTag { Annotation = overlay };
                                        }
                                        else if (overlayObject is Polygon polygon)
                                        {
                                            polygon.Tag = new AnnotationTag { Annotation = overlay };
                                        }
                                        else if (overlayObject is Polyline polyline)
                                        {
                                            polyline.Tag = new AnnotationTag { Annotation = overlay };
                                        }
                                        else if (overlayObject is GroundOverlay groundOverlay)
                                        {
                                            groundOverlay.Tag = new AnnotationTag { Annotation = overlay };
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            public override IEnumerable<IBindingMapAnnotation> AnnotationSource
            {
                get => base.AnnotationSource;

                set => base.AnnotationSource = value;
            }

            /// <summary>
            /// Hides and removes each tracked circle, polygon, polyline or ground overlay, then
            /// starts a new list. An entry of any other type is dropped from tracking without any
            /// map call.
            /// </summary>
            void ClearOverlays()
            {
                foreach (var overlay in _overlayList)
                {
                    if (overlay is Circle circle)
                    {
                        circle.Visible = false;
                        circle.Remove();
                    }
                    else if (overlay is Polygon polygon)
                    {
                        polygon.Visible = false;
                        polygon.Remove();
                    }
                    else if (overlay is Polyline polyline)
                    {
                        polyline.Visible = false;
                        polyline.Remove();
                    }
                    else if (overlay is GroundOverlay groundOverlay)
                    {
                        groundOverlay.Visible = false;
                        groundOverlay.Remove();
                    }
                }

                _overlayList = new List<Java.Lang.Object>();
            }

            /// <summary>
            /// Set through the overlay-colour binding in the reset-bindings handler. It is cast to
            /// an ARGB int when a trail polyline is built.
            /// </summary>
            public Color OverlayColor { get; set; }

            /// <summary>
            /// For example, on an XHDPI screen a trail becomes a 7 px polyline in OverlayColor,
            /// running through its points in list order.
            /// </summary>
            public override Android.Runtime.IJavaObject AddBindingMapOverlay(IBindingMapOverlay overlay)
            {
                PolylineOptions trailOptions = null;

                // Only trails with at least one point produce a polyline. Anything else returns
                // null and is skipped by the caller.
                if (overlay is TrailOverlay trailOverlay && trailOverlay.Points != null && trailOverlay.Points.Count > 0)
                {
                    // The trail width in pixels grows with screen density. Densities not listed
                    // keep the default of 8.
                    var width = 8;
                    switch (Application.Context.Resources.DisplayMetrics.DensityDpi)
                    {
                        case Android.Util.DisplayMetricsDensity.Low: // LDPI = 120
                            width = 4;
                            break;
                        case Android.Util.DisplayMetricsDensity.Medium: // MDPI = 160
                            width = 5;
                            break;
                        case Android.Util.DisplayMetricsDensity.High: // HDPI = 240
                            width = 6;
                            break;
                        case Android.Util.DisplayMetricsDensity.Xhigh: // XHDPI = 320
                            width = 7;
                            break;
                        case Android.Util.DisplayMetricsDensity.Xxhigh: // XXHDPI = 480
                            width = 8;
                            break;
                        case Android.Util.DisplayMetricsDensity.Xxxhigh: // XXXHDPI = 640
                            width = 9;
                            break;
                        case Android.Util.DisplayMetricsDensity.Tv: // TV = 213
                            width = 4;
                            break;
                    }
                    trailOptions = new PolylineOptions()
                        .InvokeColor((int)OverlayColor)
                        .InvokeWidth(width);
                    var latLngBounds = new LatLngBounds.Builder();

                    foreach (var position in trailOverlay.Points)
                    {
                        var location = position.Location;
                        latLngBounds.Include(location.ToLatLng());
                        trailOptions.Add(location.ToLatLng());
                    }
                }

                return trailOptions;
            }

            /// <summary>
            /// Adds one marker when the map is ready and annotations are visible. Any exception is
            /// swallowed, so an annotation that fails simply gets no marker.
            /// </summary>
            public override void AddAnnotation(IBindingMapAnnotation annotation)
            {
                try
                {
                    // The marker list is created on demand the first time it is needed.
                    if (_markers == null)
                    {
                        _markers = new List<Marker>();
                    }
                    if (MapView.IsReady && MapView.AnnotationsVisible && annotation != null)
                    {
                        // An annotation that already has a marker is not added again.
                        if (!_markers.Any(x => ((x.Tag as AnnotationTag)?.Annotation) == annotation))
                        {
                            using (var options = this.GetMarkerOptionsForPin(annotation))
                            {
                                // Some stores return null markeroptions
                                if (options != null)
                                {
                                    var droidMarker = GetMvxBindingMarker();

                                    droidMarker.DataContext = annotation;
                                    // DataContext is set before GetIcon so the marker's delayed
                                    // bindings have an annotation to draw from.
                                    options.SetIcon(droidMarker.GetIcon());

                                    Marker googleMapMarker = MapView.GoogleMap.AddMarker(options);
                                    // The tag lets the duplicate check above, and
                                    // RemoveAnnotation, find this marker from its annotation.
                                    googleMapMarker.Tag = new AnnotationTag { Annotation = annotation };
                                    droidMarker.Marker = googleMapMarker;

                                    if (_markers == null)
                                    {
                                        _markers = new List<Marker>();
                                    }
                                    _markers.Add(googleMapMarker);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Suppress
                }
            }

            /// <summary>
            /// Finds the marker by the annotation in its tag, removes it from the map and the list,
            /// then disposes the Java wrapper. If the list is still null, the lookup throws and the
            /// catch swallows it, so nothing changes.
            /// </summary>
            public override void RemoveAnnotation(IBindingMapAnnotation item)
            {
                try
                {
                    // SingleOrDefault throws if two markers share an annotation. That exception is
                    // suppressed here, so nothing is removed.
                    var googleMapMarker = _markers.SingleOrDefault(x => (x.Tag as AnnotationTag)?.Annotation == item);
                    if (googleMapMarker != null)
                    {
                        googleMapMarker.Remove();
                        _markers.Remove(googleMapMarker);
                        googleMapMarker.Dispose();
                        googleMapMarker = null;
                    }
                }
                catch (Exception)
                {
                    // Suppress
                }
            }

            public override void UpdateAnnotations()
            {
                try
                {
                    // The marker list is reset before the base class rebuilds, so each annotation
                    // is added afresh.
                    _markers = new List<Marker>();
                    base.UpdateAnnotations();
                }
                catch (Exception)
                {
                    // Suppress
                }
            }

            /// <summary>
            /// The base class asks for one marker wrapper per annotation. MapMarker receives the
            /// activity so it can build icons on the UI thread.
            /// </summary>
            public override MvxBindingMarker GetMvxBindingMarker()
            {
                return new MapMarker(_activity);
            }
        }

        #endregion

        #region MapMarker

        /// <summary>
        /// A bindable wrapper for one map marker. Its bindings are set up once a DataContext
        /// arrives. Its icon, anchor and z-index are recomputed whenever the annotation raises
        /// RedrawAnnotationIcon.
        /// </summary>
        public class MapMarker : MvxBindingMarker
        {
            Activity _activity;
            public MapMarker(Activity activity)
            {
                _activity = activity;
                this.DelayBind(() =>
                {
                    try
                    {
                        // Two bindings are made: the redraw interaction, and MarkerLocation, by
                        // name, to the annotation's Location. Any failure while binding or drawing
                        // is swallowed.
                        var set = this.CreateBindingSet<MapMarker, IMapAnnotationViewModel>();
                        set.Bind(this)
                                .For(v => v.RedrawAnnotationIcon)
                                .To(vm => vm.RedrawAnnotationIcon);

                        set.Bind(this)
                                .For("MarkerLocation")
                                .To(vm => vm.Location);
                        set.Apply();

                        // If no icon is bound yet, the first icon is drawn straight after binding.
                        if (Icon == null)
                        {
                            // Raising goes through the handler that the setter attached, so the
                            // first icon is drawn right away.
                            RedrawAnnotationIcon.Raise();
                        }
                    }
                    catch (Exception) { }
                });
            }

            MvxInteraction _redrawAnnotationIcon;
            /// <summary>
            /// Uses the same detach-then-attach pattern as the fragment's interactions, so the
            /// value must be non-null.
            /// </summary>
            public MvxInteraction RedrawAnnotationIcon
            {
                get => _redrawAnnotationIcon;
                set
                {
                    if (_redrawAnnotationIcon != null)
                    {
                        _redrawAnnotationIcon.Requested -= OnRedrawAnnotationIconRequested;
                    }
                    _redrawAnnotationIcon = value;
                    _redrawAnnotationIcon.Requested += OnRedrawAnnotationIconRequested;
                }
            }

            /// <summary>
            /// The branches below give this z-index order: other selected annotations 10,
            /// favourites and clusters 5, trip starts 4, ordinary positions and trail points 3,
            /// trip events 2, and custom-colour trail points 1. Annotation types not listed keep
            /// their icon and z-index unless they are selected.
            /// </summary>
            void OnRedrawAnnotationIconRequested(object sender, EventArgs e)
            {
                // Icons are built on the UI thread because they update map markers.
                _activity.RunOnUiThread(() =>
                {
                    if (DataContext is IMapAnnotationViewModel model)
                    {
                        try
                        {
                            if (model is FavouriteViewModel || model is ClusterViewModel)
                            {
                                // The size depends on selection and is used only for the favourite
                                // anchor below.
                                var size = (int)ImageHelper.GetDeviceIconBitmapSize(model.IsSelected);

                                Drawable drawable = ImageHelper.MakeIcon(model, Application.Context);
                                Icon = drawable;
                                ZIndex = 5f;

                                if (model is FavouriteViewModel)
                                {
                                    // Favourite icons anchor horizontally at half the icon size
                                    // over the full drawable width, so the pin point sits over the
                                    // location even when the drawable is wider than the icon. For
                                    // example, size 60 with a drawable 150 wide gives an anchor X
                                    // of 0.2.
                                    var offsetX = size / 2f / drawable.IntrinsicWidth;
                                    Anchor = new PointF(offsetX, 0.5f); ;
                                }
                                else
                                {
                                    // Clusters are centred on their location.
                                    Anchor = new PointF(0.5f, 0.5f);
                                }
                            }
                            else if (model is TrailPositionViewModel trailPosition)
                            {
                                Icon = GetPositionIcon(trailPosition);
                                // Custom-colour trail points are centred and drawn beneath other
                                // pins. The rest are anchored at the bottom so their tip marks the
                                // location.
                                switch (trailPosition.MapTripOption)
                                {
                                    case MapTripOption.CustomColour:
                                        ZIndex = 1f;
                                        Anchor = new PointF(.5f, .5f);
                                        break;
                                    default:
                                        ZIndex = 3f;
                                        Anchor = new PointF(.5f, 1f);
                                        break;
                                }
                            }
                            else if (model is PositionViewModel position)
                            {
                                Icon = GetPositionIcon(position);
                                switch (position.MapTripOption)
                                {
                                    // Trip start markers sit above other position markers.
                                    case MapTripOption.TripStart:
                                        ZIndex = 4f;
                                        Anchor = new PointF(.5f, .5f);
                                        break;
                                    default:
                                        ZIndex = 3f;
                                        Anchor = new PointF(.5f, 1f);
                                        break;
                                }
                            }
                            else if (model is TripEventViewModel tripEvent)
                            {
                                Icon = GetEventIcon(tripEvent);
                                ZIndex = 2f;
                                Anchor = new PointF(.5f, .5f);
                            }
                            else
                            {
                                if (model.IsSelected)
                                {
                                    // Other selected annotation types are raised above every other
                                    // z-index used here.
                                    ZIndex = 10f;
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                });
            }

            /// <summary>
            /// A video takes priority over a driver image, so an event with both shows the video
            /// icon. Selection picks the selected or normal variant of each icon.
            /// </summary>
            Drawable GetEventIcon(TripEventViewModel model)
            {
                var imageSource = 0;
                if (model.HasVideo)
                {
                    imageSource = model.IsSelected ? Resource.Drawable.marker_event_video_selected : Resource.Drawable.marker_event_video_normal;
                }
                else if (model.HasDriverImage)
                {
                    imageSource = model.IsSelected ? Resource.Drawable.marker_event_image_selected : Resource.Drawable.marker_event_image_normal;
                }
                else
                {
                    imageSource = model.IsSelected ? Resource.Drawable.marker_event_normal_selected : Resource.Drawable.marker_event_normal_normal;
                }
                return Application.Context.GetDrawable(imageSource);
            }

            /// <summary>
            /// Turns a position's trip option into a bitmap, then scales it by selection. Both
            /// road-state stops and any unlisted option use the normal position marker, and both
            /// engine-off options use the end marker. Trip starts get a generated icon, and custom
            /// colour draws a coloured square outline.
            /// </summary>
            Drawable GetPositionIcon(PositionViewModel model)
            {
                Drawable drawable;
                Bitmap bitmap;
                switch (model.MapTripOption)
                {
                    case MapTripOption.TripStopRoadstateOff:
                    case MapTripOption.TripStopRoadstateOn:
                        drawable = Application.Context.GetDrawable(Resource.Drawable.marker_position_normal);
                        bitmap = ((BitmapDrawable)drawable).Bitmap;
                        break;
                    case MapTripOption.EngineOffIgnitionStop:
                    case MapTripOption.EngineOnIgnitionOff:
                        drawable = Application.Context.GetDrawable(Resource.Drawable.marker_position_end_off_normal);
                        bitmap = ((BitmapDrawable)drawable).Bitmap;
                        break;
                    case MapTripOption.TripStart:
                        drawable = ImageHelper.MakeSegmentTripStartIcon(model, Application.Context);
                        bitmap = ((BitmapDrawable)drawable).Bitmap;
                        break;
                    case MapTripOption.CustomColour:
                        // The drawable must be a GradientDrawable for the SetStroke call below.
                        var shape = (GradientDrawable)Application.Context.GetDrawable(Resource.Drawable.baseline_crop_free_48px);
                        // The colour comes from the asset colour table keyed by
                        // FavouriteIconColour, or from the default colour when no key matches. It
                        // is then read as four two-digit hex pairs in alpha, red, green, blue
                        // order.
                        var colour = AssetIcon.AssetIconColours().FirstOrDefault(s => s.Key == model.FavouriteIconColour).Value ?? AssetIcon.DefaultAssetIconColour.Value;

                        var color = Color.Argb(int.Parse(colour.Substring(0, 2), System.Globalization.NumberStyles.HexNumber),
                                                int.Parse(colour.Substring(2, 2), System.Globalization.NumberStyles.HexNumber),
                                                int.Parse(colour.Substring(4, 2), System.Globalization.NumberStyles.HexNumber),
                                                int.Parse(colour.Substring(6, 2), System.Globalization.NumberStyles.HexNumber));

                        var strokeSize = 8;
                        // This uses the same density steps as the trail width, so custom-colour
                        // markers match the trail line.
                        switch (Application.Context.Resources.DisplayMetrics.DensityDpi)
                        {
                            case Android.Util.DisplayMetricsDensity.Low: // LDPI = 120
                                strokeSize = 4;
                                break;
                            case Android.Util.DisplayMetricsDensity.Medium: // MDPI = 160
                                strokeSize = 5;
                                break;
                            case Android.Util.DisplayMetricsDensity.High: // HDPI = 240
                                strokeSize = 6;
                                break;
                            case Android.Util.DisplayMetricsDensity.Xhigh: // XHDPI = 320
                                strokeSize = 7;
                                break;
                            case Android.Util.DisplayMetricsDensity.Xxhigh: // XXHDPI = 480
                                strokeSize = 8;
                                break;
                            case Android.Util.DisplayMetricsDensity.Xxxhigh: // XXXHDPI = 640
                                strokeSize = 9;
                                break;
                            case Android.Util.DisplayMetricsDensity.Tv: // TV = 213
                                strokeSize = 4;
                                break;
                        }
                        shape.SetStroke(strokeSize, color);

                        // The square canvas is five stroke widths on each side, so the outline
                        // keeps the same proportion at every density. For example, XHDPI gives a
                        // stroke of 7 on a 35 px square.
                        var imageBitMap = Bitmap.CreateBitmap(strokeSize * 5, strokeSize * 5, Bitmap.Config.Argb8888);
                        var canvas = new Canvas(imageBitMap);
                        shape.SetBounds(0, 0, strokeSize * 5, strokeSize * 5);
                        shape.Draw(canvas);

                        // This square is scaled by the return below like any other icon.
                        // Unselected, the 35 px XHDPI square becomes 28 px.
                        bitmap = imageBitMap;
                        break;
                    default:
                        drawable = Application.Context.GetDrawable(Resource.Drawable.marker_position_normal);
                        bitmap = ((BitmapDrawable)drawable).Bitmap;
                        break;
                }

                // Unselected position icons are drawn at 80% of their bitmap size, and selected
                // ones at full size. For example, a 50 px icon shrinks to 40 px.
                return new BitmapDrawable(Application.Context.Resources, Bitmap.CreateScaledBitmap(bitmap, (int)(bitmap.Width * (model.IsSelected ? 1 : .8)), (int)(bitmap.Height * (model.IsSelected ? 1 : .8)), true));
            }
        }

        #endregion
    }
}
