/*
 * Looks up, prepares and binds the controls of the create/edit asset page; the fields, and the
 * _view they are found in, are declared in the other part of this partial class. FindViewElements
 * must run before BindViewElements, since the bindings read the fields it fills. Page switching is
 * driven from the view model: a tab click only runs a command. The page changes when the view
 * model's IsAssetDetailsSelected comes back through the binding into this class's property of the
 * same name.
 */
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Assets;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Language;

namespace TalsaTix.Fleet.Droid.Views.Favourites.Assets
{
    public partial class CreateAssetFragment
    {
        private bool _isValid;

        /// <summary>
        /// Shows the asset details page (true) or the unit activation page (false) and marks its tab.
        /// </summary>
        public bool IsAssetDetailsSelected
        {
            // Null means the view model has not pushed a value yet, and that reads as the details
            // page, the switcher's first child.
            get => _isAssetDetailsSelected ?? true;
            set
            {
                _isAssetDetailsSelected = value;
                // Index 0 is taken to be the details content and 1 the unit activation content, so
                // the switcher's children in the layout must keep that order. This setter needs
                // FindViewElements to have run first, or these fields are null.
                _viewSwitcher.DisplayedChild = value ? 0 : 1;
                // Both tabs are set on every call, so exactly one of them is marked selected.
                _assetDetailsTab.Selected = value;
                _unitActivationTab.Selected = !value;
            }
        }

        /// <summary>
        /// FindViewById gives null for an id that is not in the layout, and the setup steps below
        /// would then fail on that null field.
        /// </summary>
        private T Find<T>(int id) where T : View => _view.FindViewById<T>(id);

        private void FindViewElements()
        {
            // Each field is looked up anew on every call, so calling this again after _view
            // changes points the fields at the new views.
            _subscriptionManagementBanner = Find<LinearLayout>(Resource.Id.subscription_management_banner);
            _bannerTopText = Find<TextView>(Resource.Id.banner_top_text);
            _bannerBottomText = Find<TextView>(Resource.Id.banner_bottom_text);
            _createHeader = Find<RelativeLayout>(Resource.Id.createHeader);
            _createAssetImage = Find<ImageView>(Resource.Id.createAssetImage);
            _createAssetImageCamera = Find<ImageView>(Resource.Id.createAssetImageCamera);
            _editHeader = Find<RelativeLayout>(Resource.Id.editHeader);
            _editAssetImage = Find<ImageView>(Resource.Id.editAssetImage);
            _editAssetImageCamera = Find<ImageView>(Resource.Id.editAssetImageCamera);
            _assetname = Find<TextView>(Resource.Id.assetName);
            _assetdefaultUser = Find<TextView>(Resource.Id.assetDefaultUser);
            _assetDetailsTab = Find<Button>(Resource.Id.assetDetailsTab);
            _unitActivationTab = Find<Button>(Resource.Id.unitActivationTab);
            _viewSwitcher = Find<ViewSwitcher>(Resource.Id.viewSwitcher);
            _assetDetailsContentView = Find<LinearLayout>(Resource.Id.assetDetailsContentView);
            _manuallyEnterAssetDetailsToggleButton = Find<ImageView>(Resource.Id.manuallyEnterAssetDetailsToggleButton);
            _manuallyEnterAssetDetailsText = Find<TextView>(Resource.Id.manuallyEnterAssetDetailsText);
            _vinNumberEdit = Find<TalsaTixInputField>(Resource.Id.vinNumberEdit);
            _decodeVinButton = Find<TextView>(Resource.Id.decodeVinButton);
            _assetTypeContainer = Find<TalsaTixInputField>(Resource.Id.assetTypeContainer);
            _assetDescriptionEdit = Find<TalsaTixInputField>(Resource.Id.assetDescriptionEdit);
            _registrationNumberEdit = Find<TalsaTixInputField>(Resource.Id.registrationNumberEdit);
            _fleetNumberEdit = Find<TalsaTixInputField>(Resource.Id.fleetNumberEdit);
            _makeEdit = Find<TalsaTixInputField>(Resource.Id.makeEdit);
            _modelEdit = Find<TalsaTixInputField>(Resource.Id.modelEdit);
            _yearEdit = Find<TalsaTixInputField>(Resource.Id.yearEdit);
            _colourEdit = Find<TalsaTixInputField>(Resource.Id.colourEdit);
            _engineNumberEdit = Find<TalsaTixInputField>(Resource.Id.engineNumberEdit);
            _fuelTypeContainer = Find<TalsaTixInputField>(Resource.Id.fuelTypeContainer);
            _targetFuelConsumptionEdit = Find<TalsaTixInputField>(Resource.Id.targetFuelConsumptionEdit);
            _odometerEdit = Find<TalsaTixInputField>(Resource.Id.odometerEdit);
            _trackingIconContainer = Find<TalsaTixInputField>(Resource.Id.trackingIconContainer);
            _sitecontainer = Find<TalsaTixInputField>(Resource.Id.siteContainer);
            _defaultUserContainer = Find<TalsaTixInputField>(Resource.Id.defaultUserContainer);
            _countryContainer = Find<TalsaTixInputField>(Resource.Id.countryContainer);
            _assetNotes = Find<TalsaTixInputField>(Resource.Id.assetNotes);
            _thresholdsContainer = Find<LinearLayout>(Resource.Id.thresholdsContainer);
            _checkBoxThresholds = Find<CheckBox>(Resource.Id.checkBoxThresholds);
            _thresholdsUnitContainer = Find<LinearLayout>(Resource.Id.thresholdsUnitContainer);
            _overspeedingInput = Find<TalsaTixInputField>(Resource.Id.overspeedingInput);
            _overspeedingInfo = Find<ImageButton>(Resource.Id.overspeedingInfo);
            _harshBrakingInput = Find<TalsaTixInputField>(Resource.Id.harshBrakingInput);
            _harshBrakingInfo = Find<ImageButton>(Resource.Id.harshBrakingInfo);
            _harshAccelerationInput = Find<TalsaTixInputField>(Resource.Id.harshAccelerationInput);
            _harshAccelerationInfo = Find<ImageButton>(Resource.Id.harshAccelerationInfo);
            _revertThresholds = Find<Button>(Resource.Id.revertThresholds);
            _unitActivationContentView = Find<LinearLayout>(Resource.Id.unitActivationContentView);
            _unitTypeInput = Find<TalsaTixInputField>(Resource.Id.unitTypeInput);
            _imeiEdit = Find<TalsaTixInputField>(Resource.Id.imeiEdit);
            _assetIdEdit = Find<TalsaTixInputField>(Resource.Id.assetIdEdit);
            _assetIdHelp = Find<TextView>(Resource.Id.assetIdHelp);
            _talsatixAccountNumberEdit = Find<TalsaTixInputField>(Resource.Id.talsatixAccountNumberEdit);
            _additionalMobileDevice = Find<TalsaTixInputField>(Resource.Id.additionalMobileDevice);
            _registerDeregisterButton = Find<TextView>(Resource.Id.registerDeregisterButton);

            // The five selectors become Action fields, which BindViewElements wires to a read-only
            // name and a click command. The tracking icon becomes an Image field and gets only a
            // click binding.
            foreach (var selector in new[] { _assetTypeContainer, _sitecontainer, _defaultUserContainer, _countryContainer, _fuelTypeContainer })
            {
                selector.Type = TalsaTixInputField.InputType.Action;
            }
            _trackingIconContainer.Type = TalsaTixInputField.InputType.Image;
            // Only description and asset type are marked required. These two, together with the
            // IMEI, are the fields that get an error binding.
            _assetDescriptionEdit.FieldIsRequired = _assetTypeContainer.FieldIsRequired = true;
            // Every TalsaTixInputField looked up above is listed here, so each one gets its title
            // from LanguageResolver in code. A new field needs an entry here too, or it gets no
            // title from this code.
            foreach (var (field, title) in new[]
            {
                (_vinNumberEdit, LanguageResolver.Vin), (_assetTypeContainer, LanguageResolver.AssetType), (_assetDescriptionEdit, LanguageResolver.AssetDescription),
                (_registrationNumberEdit, LanguageResolver.RegistrationNumber), (_fleetNumberEdit, LanguageResolver.FleetNumber), (_makeEdit, LanguageResolver.Make),
                (_modelEdit, LanguageResolver.Model), (_yearEdit, LanguageResolver.Year), (_colourEdit, LanguageResolver.Colour), (_engineNumberEdit, LanguageResolver.EngineNumber),
                (_fuelTypeContainer, LanguageResolver.FuelType), (_targetFuelConsumptionEdit, LanguageResolver.TargetFuelConsumption), (_odometerEdit, LanguageResolver.Odometer),
                (_trackingIconContainer, LanguageResolver.TrackingIconTitle), (_sitecontainer, LanguageResolver.Site), (_defaultUserContainer, LanguageResolver.DefaultDriver),
                (_countryContainer, LanguageResolver.Country), (_assetNotes, LanguageResolver.Notes), (_overspeedingInput, LanguageResolver.Overspeeding),
                (_harshBrakingInput, LanguageResolver.HarshBraking), (_harshAccelerationInput, LanguageResolver.HarshAcceleration), (_unitTypeInput, LanguageResolver.UnitType),
                (_imeiEdit, LanguageResolver.Imei), (_assetIdEdit, LanguageResolver.AssetId), (_talsatixAccountNumberEdit, LanguageResolver.AccountNumber),
                (_additionalMobileDevice, LanguageResolver.AdditionalMobileDevice),
            })
            {
                field.TitleText = title;
            }
            // The tabs, the checkbox and the revert button are plain widgets, so their text is set
            // directly.
            _assetDetailsTab.Text = LanguageResolver.AssetDetails;
            _unitActivationTab.Text = LanguageResolver.UnitActivation;
            _checkBoxThresholds.Text = LanguageResolver.AlertThresholds;
            _revertThresholds.Text = LanguageResolver.RevertThresholds;
            // The thresholds unit container follows the checkbox only when the checkbox changes.
            // Before the first change, it looks however the layout sets it.
            _checkBoxThresholds.CheckedChange += (sender, e) =>
                _thresholdsUnitContainer.Visibility = e.IsChecked ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Binds under this fragment's key, so the bindings of an earlier resume are cleared first.
        /// </summary>
        private void BindViewElements()
        {
            // Every binding below goes through the local Bind, which tags it with this key, so
            // ClearBindings removes exactly those. A binding made without the key would not be
            // cleared and would be doubled on the next call.
            const string key = nameof(CreateAssetFragment);
            this.ClearBindings(key);
            // A new set is made on each call and kept in _bindingSet. Nothing it holds takes
            // effect until Apply at the end.
            _bindingSet = this.CreateBindingSet<CreateAssetFragment, CreateAssetViewModel>();
            void Bind(object view, string target, string source) => _bindingSet.Bind(view).For(target).To(source).WithClearBindingKey(key);

            // Each path is relative to the view model's Asset. For example, the odometer binds to
            // Asset.OdometerText and the overspeeding field to Asset.Thresholds.Overspeeding.
            // BindText() gives the name of the field's text binding.
            foreach (var (field, path) in new[]
            {
                (_assetDescriptionEdit, "Description"), (_registrationNumberEdit, "RegistrationNumber"), (_fleetNumberEdit, "FleetNumber"),
                (_vinNumberEdit, "Vin"), (_makeEdit, "Make"), (_modelEdit, "Model"), (_yearEdit, "Year"), (_colourEdit, "Colour"),
                (_engineNumberEdit, "EngineNumber"), (_targetFuelConsumptionEdit, "TargetFuelConsumption"), (_odometerEdit, "OdometerText"),
                (_assetNotes, "Notes"), (_imeiEdit, "Imei"), (_assetIdEdit, "AssetCode"), (_talsatixAccountNumberEdit, "AccountNumber"),
                (_additionalMobileDevice, "AdditionalMobileDevice"), (_overspeedingInput, "Thresholds.Overspeeding"),
                (_harshBrakingInput, "Thresholds.HarshBraking"), (_harshAccelerationInput, "Thresholds.HarshAcceleration"),
            })
            {
                Bind(field, field.BindText(), "Asset." + path);
            }
            // Errors is read by key. The IMEI field, for instance, binds to Errors[Imei], so its
            // error shows whatever the view model holds under that key.
            foreach (var (field, error) in new[] { (_assetDescriptionEdit, "Description"), (_assetTypeContainer, "AssetType"), (_imeiEdit, "Imei") })
            {
                Bind(field, field.BindError(), $"Errors[{error}]");
            }
            // Each selector shows a read-only name and runs a command on tap. For example, the
            // country field shows Asset.CountryName and a tap runs CountryCommand. Fuel type reads
            // Asset.Dto.FuelType directly.
            foreach (var (field, path, command) in new[]
            {
                (_assetTypeContainer, "Asset.AssetType.Name", nameof(CreateAssetViewModel.AssetTypeCommand)),
                (_sitecontainer, "Asset.SiteName", nameof(CreateAssetViewModel.SiteCommand)),
                (_defaultUserContainer, "Asset.DefaultDriverName", nameof(CreateAssetViewModel.DefaultUserCommand)),
                (_countryContainer, "Asset.CountryName", nameof(CreateAssetViewModel.CountryCommand)),
                (_fuelTypeContainer, "Asset.Dto.FuelType", nameof(CreateAssetViewModel.FuelTypeCommand)),
            })
            {
                Bind(field, nameof(field.ReadonlyTextValue), path);
                Bind(field, field.BindClick(), command);
            }

            // The create header's camera icon runs TakePictureCommand, and the edit header's runs
            // ChoosePictureCommand.
            Bind(_trackingIconContainer, "Click", nameof(CreateAssetViewModel.TrackingIconCommand));
            Bind(_createAssetImageCamera, "Click", nameof(CreateAssetViewModel.TakePictureCommand));
            Bind(_editAssetImageCamera, "Click", nameof(CreateAssetViewModel.ChoosePictureCommand));
            Bind(_assetDetailsTab, "Click", nameof(CreateAssetViewModel.AssetDetailsTabCommand));
            Bind(_unitActivationTab, "Click", nameof(CreateAssetViewModel.UnitActivationTabCommand));
            Bind(_revertThresholds, "Click", nameof(CreateAssetViewModel.RevertThresholdsCommand));
            // The click binds to the IMEI field's action icon, not to the field, so only a tap on
            // the icon starts the scan.
            Bind(_imeiEdit.ActionIcon, "Click", nameof(CreateAssetViewModel.ScanImeiCommand));
            Bind(_assetname, "Text", "Asset.Description");
            Bind(_assetdefaultUser, "Text", "Asset.DefaultDriverName");
            // One flag drives both headers in opposite ways: when IsEditing is true, the edit
            // header shows and the create header is hidden, and when false it is the reverse.
            Bind(_editHeader, "Visible", nameof(CreateAssetViewModel.IsEditing));
            Bind(_createHeader, "Hidden", nameof(CreateAssetViewModel.IsEditing));
            Bind(_subscriptionManagementBanner, "Visible", nameof(CreateAssetViewModel.DisplaySubscriptionBanner));
            Bind(_bannerTopText, "Text", nameof(CreateAssetViewModel.SubscriptionBannerTopText));
            Bind(_bannerBottomText, "Text", nameof(CreateAssetViewModel.SubscriptionBannerBottomText));
            // These targets are this fragment's own properties, so a change in the view model runs
            // their setters. This one switches the page and the tab marks.
            Bind(this, nameof(IsAssetDetailsSelected), nameof(CreateAssetViewModel.IsAssetDetailsSelected));
            Bind(this, nameof(SetIcon), nameof(CreateAssetViewModel.SetIcon));
            Bind(this, nameof(AssetTypeImage), "Asset.AssetTypeImage");
            Bind(this, nameof(IsLoading), nameof(CreateAssetViewModel.IsLoading));
            Bind(this, nameof(IsValid), nameof(CreateAssetViewModel.IsModelValid));
            // Apply attaches every binding collected above and pushes the current view model
            // values into the views.
            _bindingSet.Apply();
        }
    }
}
