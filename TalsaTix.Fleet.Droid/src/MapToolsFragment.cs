/*
 * Shows a map tools dialog, placed under the activity toolbar, where the user picks one of three
 * map types, turns the own-position display and marker clustering on or off, and chooses asset
 * label fields. OnCreateView inflates the bound layout and fills the controls from
 * LanguageResolver text, the map controller and IUserSettings. It then groups the label check
 * boxes, binds them to the MapViewModel and attaches the handlers. Map type flows both ways
 * through MapViewType: the view model binding pushes values in, and the toggle handler sends the
 * choice to user settings, the map controller and the view model. Turning position or clustering
 * on closes the dialog once the change takes effect.
 */
using System;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Platform.UserInteraction;
using TalsaTix.Fleet.Core.ViewModels.Maps;
using TalsaTix.Fleet.Data.Settings;
using TalsaTix.Fleet.Droid.Classes.Elements;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using TalsaTix.Fleet.Droid.Views.Maps;
using TalsaTix.Fleet.Droid.Views.Utils;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities.Platform.UserInteraction;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.Visibility;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// Dialog fragment whose ViewModel is cast to MapViewModel in every handler, so it must be
    /// shown with that view model type; OnClick serves as the View.IOnClickListener callback.
    /// </summary>
    public class MapToolsFragment : MvxDialogFragment, View.IOnClickListener
    {
        /// <summary>
        /// Map whose own-location display and map type this dialog drives; it is read to seed the
        /// position toggle and called on each accepted change.
        /// </summary>
        readonly MapFragment _mapController;
        ToggleButton _mapTypeToggle1;
        ToggleButton _mapTypeToggle2;
        ToggleButton _mapTypeToggle3;
        ToggleButton _myPositionToggleButton;
        ToggleButton _clusteringToggleButton;
        TextView _myPositionLabel;
        TextView _clusteringLabel;
        TextView _assetLabels;
        CheckBox _assetDescription;
        CheckBox _registrationNumber;
        CheckBox _fleetNumber;
        CheckBox _assetId;
        CheckBox _driverName;
        CheckBox _driverId;
        CheckBox _employeeNumber;
        CheckBox _speed;
        CheckBox _ignitionStatus;
        View _view;
        /// <summary>
        /// Backing value for MapViewType: 0 street, 1 satellite, 2 hybrid, matching the toggles
        /// whose text is set in OnCreateView.
        /// </summary>
        int _mapViewType;

        /// <summary>
        /// Only stores the map; every view field stays null until OnCreateView runs, so no handler
        /// can be used before that.
        /// </summary>
        public MapToolsFragment(MapFragment mapController)
        {
            _mapController = mapController;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The binding context must exist before BindingInflate, which attaches the layout's
            // bindings to it.
            this.EnsureBindingContextIsSet();

            // Inflated with no parent, so the layout's root parameters are not resolved against a
            // container; the dialog window sets size and position later.
            _view = this.BindingInflate(Resource.Layout.popup_map_tools, null);

            _assetLabels = _view.FindViewById<TextView>(Resource.Id.assetLabels);
            _mapTypeToggle1 = _view.FindViewById<ToggleButton>(Resource.Id.mapTypeToggle1);
            _mapTypeToggle2 = _view.FindViewById<ToggleButton>(Resource.Id.mapTypeToggle2);
            _mapTypeToggle3 = _view.FindViewById<ToggleButton>(Resource.Id.mapTypeToggle3);
            _myPositionLabel = _view.FindViewById<TextView>(Resource.Id.lablePosition);
            _clusteringLabel = _view.FindViewById<TextView>(Resource.Id.clusteringToggleViewText);
            _myPositionToggleButton = _view.FindViewById<ToggleButton>(Resource.Id.togglePosition);
            _clusteringToggleButton = _view.FindViewById<ToggleButton>(Resource.Id.clusteringToggleView);

            _assetDescription = _view.FindViewById<CheckBox>(Resource.Id.AssetDescription);
            _registrationNumber = _view.FindViewById<CheckBox>(Resource.Id.RegistrationNumber);
            _fleetNumber = _view.FindViewById<CheckBox>(Resource.Id.FleetNumber);
            _assetId = _view.FindViewById<CheckBox>(Resource.Id.AssetId);
            _driverName = _view.FindViewById<CheckBox>(Resource.Id.DriverName);
            _driverId = _view.FindViewById<CheckBox>(Resource.Id.DriverId);
            _employeeNumber = _view.FindViewById<CheckBox>(Resource.Id.EmployeeNumber);
            _speed = _view.FindViewById<CheckBox>(Resource.Id.Speed);
            _ignitionStatus = _view.FindViewById<CheckBox>(Resource.Id.IgnitionStatus);

            // Text, TextOn and TextOff get the same string, so each toggle shows its map type name
            // whether it is checked or not.
            _mapTypeToggle1.Text = LanguageResolver.MapStreet;
            _mapTypeToggle1.TextOn = LanguageResolver.MapStreet;
            _mapTypeToggle1.TextOff = LanguageResolver.MapStreet;

            _mapTypeToggle2.Text = LanguageResolver.MapSatellite;
            _mapTypeToggle2.TextOn = LanguageResolver.MapSatellite;
            _mapTypeToggle2.TextOff = LanguageResolver.MapSatellite;

            _mapTypeToggle3.Text = LanguageResolver.MapHybrid;
            _mapTypeToggle3.TextOn = LanguageResolver.MapHybrid;
            _mapTypeToggle3.TextOff = LanguageResolver.MapHybrid;

            _myPositionLabel.Text = LanguageResolver.MyPosition;
            _clusteringLabel.Text = LanguageResolver.Clustering;
            // Initial states come from the live map and the saved setting, and the handlers are
            // attached only further down, so these assignments do not trigger permission prompts
            // or dialog dismissal.
            _myPositionToggleButton.Checked = _mapController.GetMyLocationEnabled();
            var userSettings = Mvx.Resolve<IUserSettings>();
            _clusteringToggleButton.Checked = userSettings.Clustering;

            // The nine label check boxes are each paired with their AssetsLabelsOptions value, in
            // a group with MaxSelected 2 and the view model attached; how the limit is enforced
            // and choices stored belongs to CheckBoxGroupController.
            CheckBoxGroupController controller = new CheckBoxGroupController
            {
                MaxSelected = 2
            };
            controller.Add(_assetDescription, AssetsLabelsOptions.AssetDescription);
            controller.Add(_registrationNumber, AssetsLabelsOptions.RegistrationNumber);
            controller.Add(_fleetNumber, AssetsLabelsOptions.FleetNumber);
            controller.Add(_assetId, AssetsLabelsOptions.AssetId);
            controller.Add(_driverName, AssetsLabelsOptions.DriverName);
            controller.Add(_driverId, AssetsLabelsOptions.DriverId);
            controller.Add(_employeeNumber, AssetsLabelsOptions.EmployeeNumber);
            controller.Add(_speed, AssetsLabelsOptions.Speed);
            controller.Add(_ignitionStatus, AssetsLabelsOptions.IgnitionStatus);
            controller.MapViewModel = (MapViewModel)ViewModel;

            // MapViewType binds into this fragment's property, so Apply already runs its setter,
            // which also writes user settings and the map. The asset id, driver id, employee
            // number and fleet number boxes are hidden whenever SharedContext.IsLight is true,
            // through the inverted visibility converter.
            var set = this.CreateBindingSet<MapToolsFragment, MapViewModel>();
            set.Bind(this).For(v => v.MapViewType).To(vm => vm.MapViewType);
            set.Bind(_assetId).For(v => v.Visibility).To(vm => vm.SharedContext.IsLight).WithConversion<MvxInvertedVisibilityValueConverter>();
            set.Bind(_driverId).For(v => v.Visibility).To(vm => vm.SharedContext.IsLight).WithConversion<MvxInvertedVisibilityValueConverter>();
            set.Bind(_employeeNumber).For(v => v.Visibility).To(vm => vm.SharedContext.IsLight).WithConversion<MvxInvertedVisibilityValueConverter>();
            set.Bind(_fleetNumber).For(v => v.Visibility).To(vm => vm.SharedContext.IsLight).WithConversion<MvxInvertedVisibilityValueConverter>();
            set.Bind(_assetDescription).For(v => v.Text).To(vm => vm.AssetDescriptionLabel);
            set.Bind(_registrationNumber).For(v => v.Text).To(vm => vm.RegistrationNumberLabel);
            set.Bind(_fleetNumber).For(v => v.Text).To(vm => vm.FleetNumberLabel);
            set.Bind(_assetId).For(v => v.Text).To(vm => vm.AssetIdLabel);
            set.Bind(_driverName).For(v => v.Text).To(vm => vm.DriverNameLabel);
            set.Bind(_driverId).For(v => v.Text).To(vm => vm.DriverIdLabel);
            set.Bind(_employeeNumber).For(v => v.Text).To(vm => vm.EmployeeNumberLabel);
            set.Bind(_speed).For(v => v.Text).To(vm => vm.SpeedLabel);
            set.Bind(_ignitionStatus).For(v => v.Text).To(vm => vm.IgnitionStatusLabel);
            set.Bind(_assetLabels).For(v => v.Text).To(vm => vm.AssetLabels);
            set.Apply();

            // All three map type toggles share one handler, which tells them apart by comparing
            // the sender with the stored fields.
            _mapTypeToggle1.CheckedChange += (sender, e) => OnCheckChanged((CompoundButton)sender, e.IsChecked);
            _mapTypeToggle2.CheckedChange += (sender, e) => OnCheckChanged((CompoundButton)sender, e.IsChecked);
            _mapTypeToggle3.CheckedChange += (sender, e) => OnCheckChanged((CompoundButton)sender, e.IsChecked);
            _myPositionToggleButton.CheckedChange += OnPositionSelected;
            _clusteringToggleButton.CheckedChange += (sender, e) => OnClusteringSelected(e.IsChecked);

            // The dialog's top edge is the toolbar's bottom in window coordinates: a toolbar at y
            // 72 with height 168 gives dialogTop 240. When the activity is not an IBaseActivity,
            // the offset stays 0 and the dialog sits at the top.
            var loc = new int[2];
            int dialogTop = 0;

            if (Activity is IBaseActivity baseActivity)
            {
                baseActivity.Toolbar.GetLocationInWindow(loc);
                int toolbarHeight = baseActivity.Toolbar.Height;
                dialogTop = toolbarHeight + loc[1];
            }

            // With Top and Right gravity, the Y offset counts down from the top of the screen, so
            // the dialog hangs just under the toolbar at the right edge.
            Dialog.Window.SetGravity(GravityFlags.Top | GravityFlags.Right);
            WindowManagerLayoutParams layoutParam = Dialog.Window.Attributes;
            layoutParam.Y = dialogTop;
            Dialog.Window.Attributes = layoutParam;
            Dialog.SetCanceledOnTouchOutside(true);
            // The same attributes are assigned again from the view's message queue, so they are
            // applied once more after the current setup finishes.
            _view.Post(() => Dialog.Window.Attributes = layoutParam);

            return _view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Phones use the full width. Tablets use the visible frame
            // width minus a divider margin.
            var displayWidth = ViewGroup.LayoutParams.MatchParent;
            if (ViewExtensions.IsTablet(this))
            {
                var displayRectangle = new Rect();
                var window = Activity.Window;
                window.DecorView.GetWindowVisibleDisplayFrame(displayRectangle);
                displayWidth = displayRectangle.Width() - (int)Resources.GetDimension(Resource.Dimension.h_divider_1_5);
            }

            // Height wraps the content; the transparent background removes the default dialog
            // frame so only the inflated layout is drawn.
            Dialog.Window.SetLayout(width: displayWidth, height: ViewGroup.LayoutParams.WrapContent);
            SetStyle(StyleNormal, Android.Resource.Style.ThemeTranslucentNoTitleBar);
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
        }

        /// <summary>
        /// Keeps exactly one map type toggle checked. Tapping the satellite toggle: street is
        /// unchecked, MapViewType becomes 1 (settings, map and toggle states updated), hybrid is
        /// unchecked, then the view model receives 1.
        /// </summary>
        public void OnCheckChanged(CompoundButton button, bool isChecked)
        {
            (ViewModel as MapViewModel).UserInteraction.Vibrate();
            // Unchecking a toggle, whether by the user or from this method, only vibrates; the map
            // type is changed only by a toggle turning on.
            if (isChecked)
            {
                if (button == _mapTypeToggle1)
                {
                    MapViewType = 0;
                }
                else
                {
                    _mapTypeToggle1.Checked = false;
                }

                if (button == _mapTypeToggle2)
                {
                    MapViewType = 1;
                }
                else
                {
                    _mapTypeToggle2.Checked = false;
                }

                if (button == _mapTypeToggle3)
                {
                    MapViewType = 2;
                }
                else
                {
                    _mapTypeToggle3.Checked = false;
                }
                (ViewModel as MapViewModel).MapViewType = _mapViewType;
            }
        }

        /// <summary>
        /// async void event handler: it runs the permission and location-services checks, then
        /// turns the map's position display on or resets the toggle.
        /// </summary>
        async void OnPositionSelected(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            (ViewModel as MapViewModel).UserInteraction.Vibrate();
            if (e.IsChecked)
            {
                var userInteractions = Mvx.Resolve<IUserInteraction>();
                var platformCapabilities = Mvx.Resolve<Utilities.Platform.System.ISystemConfiguration>();
                var platformSystemActions = Mvx.Resolve<Utilities.Platform.System.ISystemActions>();

                // ConfigureAwait(true) resumes on the UI context, so the checks right after may
                // read platform state there; the later await uses ConfigureAwait(false), which is
                // why toggle updates go through RunOnUiThread.
                var permissions = await userInteractions.CheckPermission(PermissionRequest.NewRequest(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse,
                                                                                                      LanguageResolver.PermissionLocationRationale,
                                                                                                      LanguageResolver.PermissionLocationRationaleTitle,
                                                                                                      LanguageResolver.PermissionLocationSettings,
                                                                                                      LanguageResolver.PermissionLocationServicesTitle))
                                                             .ConfigureAwait(true);
                var deny = false;
                // The services prompt is shown only when some permission exists, Granted or
                // Limited; when denied outright, the code goes straight to resetting the toggle.
                if (permissions[Plugin.Permissions.Abstractions.Permission.LocationWhenInUse] == PermissionResponse.Granted
                    || permissions[Plugin.Permissions.Abstractions.Permission.LocationWhenInUse] == PermissionResponse.Limited)
                {
                    if (!platformCapabilities.LocationServicesEnabled)
                    {
                        // deny holds the prompt's result, and any true result blocks enabling
                        // below; the positive button opens the location settings screen.
                        deny = await userInteractions.ConfirmAsync(message: LanguageResolver.LocationPermission,
                                                                   title: LanguageResolver.LocationPermissionHeading,
                                                                   positive: LanguageResolver.Settings,
                                                                   negative: LanguageResolver.No,
                                                                   positiveAction: platformSystemActions.TurnOnLocationSettings)
                                              .ConfigureAwait(false);
                    }
                }

                // Only a full Granted permission with services on enables the display, so a
                // Limited grant still ends with the toggle reset.
                if (permissions[Plugin.Permissions.Abstractions.Permission.LocationWhenInUse] == PermissionResponse.Granted
                    && platformCapabilities.LocationServicesEnabled && !deny)
                {
                    // The display is toggled here, not set, so this relies on it being off when
                    // the user switches the toggle on.
                    _mapController.ToggleShowMyPosition();
                    Activity.RunOnUiThread(() => _myPositionToggleButton.Checked = e.IsChecked);
                    if (e.IsChecked) { Dismiss(); }
                }
                else
                {
                    // Any refusal resets the toggle. This raises CheckedChange with false, and the
                    // else branch leaves the map's position display off.
                    Activity.RunOnUiThread(() => _myPositionToggleButton.Checked = false);
                }
            }
            else
            {
                // Switching the toggle off turns the map's position display off without a
                // permission check. This branch also runs when the toggle is reset after a
                // refusal, while the display is still off.
                if (_mapController.GetMyLocationEnabled())
                    _mapController.ToggleShowMyPosition();
            }
        }

        /// <summary>
        /// Runs after the button has already changed, so _clusteringToggleButton.Checked equals
        /// isChecked on entry.
        /// </summary>
        public void OnClusteringSelected(bool isChecked)
        {
            var mapVm = ViewModel as MapViewModel;
            mapVm.UserInteraction.Vibrate();
            // Switching clustering off while the view model reports the maximum assets or drivers
            // selected asks for confirmation; only the positive action turns clustering off in the
            // view model.
            if (!_clusteringToggleButton.Checked && (mapVm.MaxAssetsSelected || mapVm.MaxDriversSelected))
            {
                mapVm.UserInteraction.Confirm(mapVm.MaxMapWarning,
                                              positiveAction: () => mapVm.ClusteringEnabled = false,
                                              title: LanguageResolver.Warning,
                                              positive: LanguageResolver.Yes,
                                              negative: LanguageResolver.No);
                // Forcing the toggle back on raises CheckedChange again, so this method runs with
                // true, takes the else branch, sets ClusteringEnabled true and dismisses the
                // dialog; the outer call then skips its own Dismiss because isChecked is false.
                _clusteringToggleButton.Checked = true;
            }
            else
            {
                _clusteringToggleButton.Checked = isChecked;
                mapVm.ClusteringEnabled = isChecked;
            }
            if (isChecked)
            {
                Dismiss();
            }
        }

        /// <summary>
        /// Tapping any view other than an EditText hides the soft keyboard for that view's window.
        /// </summary>
        public void OnClick(View v)
        {
            if (v is EditText) { return; }
            var inputManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(v.WindowToken, 0);
        }

        /// <summary>
        /// Entry point for map type changes from both the binding and the toggles: it stores the
        /// value, saves it to user settings, applies it to the map and syncs the toggles.
        /// </summary>
        public int MapViewType
        {
            get { return _mapViewType; }
            set
            {
                _mapViewType = value;
                var settings = Mvx.Resolve<IUserSettings>();
                settings.MapViewType = _mapViewType;
                _mapController.MapViewType = _mapViewType;
                switch (_mapViewType)
                {
                    case 0:
                        // Setting the toggles raises CheckedChange, but OnCheckChanged only acts
                        // on the one turning on, and for an already-checked toggle no event fires,
                        // so this does not loop.
                        _mapTypeToggle1.Checked = true;
                        _mapTypeToggle2.Checked = false;
                        _mapTypeToggle3.Checked = false;
                        break;
                    case 1:
                        _mapTypeToggle1.Checked = false;
                        _mapTypeToggle2.Checked = true;
                        _mapTypeToggle3.Checked = false;
                        break;
                    case 2:
                        _mapTypeToggle1.Checked = false;
                        _mapTypeToggle2.Checked = false;
                        _mapTypeToggle3.Checked = true;
                        break;
                    // Values outside 0 to 2 are still saved and passed to the map, but no toggle
                    // changes, so the earlier checked state stays visible.
                    default:
                        break;
                }
            }
        }
    }
}
