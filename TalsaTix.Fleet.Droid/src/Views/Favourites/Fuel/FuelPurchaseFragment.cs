/*
 * Drives the Android screen for entering a fuel purchase, linking a set of custom input fields to
 * the FuelPurchaseViewModel. OnCreateView keeps the root view, loads the shake animation and calls
 * FindViewElements, which looks up every control and sets its fixed labels, input types and icons
 * from the view model. OnResume then calls BindViewElements, which connects the same controls to
 * view model values, per-field error entries and commands. The fields must therefore be found
 * before they are bound, and Android's lifecycle runs OnCreateView before OnResume. When the bound
 * IsValid value turns false, the whole view plays the shake animation.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Runtime;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Fuel;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.Validation;
using TalsaTix.Fleet.Core.Helpers;
using MvvmCross.Binding.BindingContext;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Droid.Controls;
using R = TalsaTix.Fleet.Droid.Resource;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Android.Widget;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using Android.Media;
using Android.Views.Animations;
using View = Android.Views.View;
using Value = Android.Util.Property;
using TalsaTix.Fleet.Core.Extensions;
using Android.Content.PM;
using static Android.Manifest;

namespace TalsaTix.Fleet.Droid.Views.Favourites.Fuel
{
    /// <summary>
    /// Shows this fragment inside the content_frame container of the NavigationContainerViewModel
    /// host.
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, true)]
    public class FuelPurchaseFragment : BaseFragment<FuelPurchaseViewModel>, IOnBackListener
    {
        protected override int FragmentLayoutId => Resource.Layout.fuelPurchaseView;

        /// <summary>
        /// Backing value for IsLoading; the binding in BindViewElements writes it from the view
        /// model's IsLoading.
        /// </summary>
        private bool _isLoading = false;

        /// <summary>
        /// Root view from the base OnCreateView; FindViewElements searches within it and the
        /// IsValid setter animates it.
        /// </summary>
        private Android.Views.View _view;

        private TalsaTixInputField
            _purchaseDateInput,
            _purchaseTimeInput,
            _fuelTypeInput,
            _transactionAmountInput,
            _odometerInput,
            _fillLocationInput,
            _volumeInput,
            _assetInput;

        /// <summary>
        /// Rebuilt on every BindViewElements call, so it only holds the bindings from the latest
        /// resume.
        /// </summary>
        MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<FuelPurchaseFragment, FuelPurchaseViewModel> _bindingSet;

        private TextView _locationHelperText,
            _litresText, _gallonsText;

        private ImageView _litresRadioButton, _gallonsRadioButton;

        public bool IsLoading
        {
            get => _isLoading;
            set => _isLoading = value;
        }

        /// <summary>
        /// Loaded in OnCreateView; it must exist before IsValid is set to false, and the bindings
        /// that set IsValid are only created later in OnResume.
        /// </summary>
        Animation shakeAnimation;
        /// <summary>
        /// Starts true, so the view does not shake until the view model reports a failed
        /// validation.
        /// </summary>
        bool _isValid = true;

        public bool IsValid
        {
            get => _isValid;
            // Each assignment of false replays the shake, even if the value was already false, so
            // repeated failed submits shake the view each time.
            set
            {
                _isValid = value;
                if (!_isValid)
                {
                    _view.StartAnimation(shakeAnimation);
                }
            }
        }

        /// <summary>
        /// Everything that later bindings depend on is set up here, before the view is returned.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            shakeAnimation = AnimationUtils.LoadAnimation(Context, Resource.Animation.shake);

            FindViewElements();

            return _view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Bindings are rebuilt on every resume rather than once at creation, so
            // BindViewElements first clears the previous set.
            BindViewElements();
        }

        private void BindViewElements()
        {
            // Every binding below is tagged with this same key, so this call removes the whole set
            // left from an earlier resume and the bindings do not stack up.
            this.ClearBindings(nameof(FuelPurchaseFragment));

            // Create a bindingset
            _bindingSet = this.CreateBindingSet<FuelPurchaseFragment, FuelPurchaseViewModel>();

            _bindingSet.Bind(this).For(view => view.IsLoading).To(vm => vm.IsLoading).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_purchaseDateInput).For(v => v.DateFormat).To(vm => vm.DateDisplayFormat).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_purchaseTimeInput).For(v => v.DateFormat).To(vm => vm.TimeDisplayFormat).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_purchaseDateInput).For(v => v.BindDate()).To(vm => vm.PurchaseDate).WithClearBindingKey(nameof(FuelPurchaseFragment));

            // Each field's error text comes from the view model's Errors indexer, keyed by the
            // name of the property it checks.
            _bindingSet.Bind(_purchaseDateInput).For(v => v.BindError()).To(vm => vm.Errors["PurchaseDate"]).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_purchaseTimeInput).For(v => v.BindDate()).To(vm => vm.PurchaseTime).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_purchaseTimeInput).For(v => v.BindError()).To(vm => vm.Errors["PurchaseTime"]).WithClearBindingKey(nameof(FuelPurchaseFragment));

            // Fuel type is shown only as the placeholder of a field that FindViewElements
            // disables, so the user cannot edit it.
            _bindingSet.Bind(_fuelTypeInput).For(c => c.Placeholder).To(vm => vm.FuelType).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_fuelTypeInput).For(v => v.BindError()).To(vm => vm.Errors["FuelType"]).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_transactionAmountInput).For(c => c.Text).To(vm => vm.TransactionCurrencyValue).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_transactionAmountInput).For(v => v.BindError()).To(vm => vm.Errors["TransactionCurrencyValue"]).WithClearBindingKey(nameof(FuelPurchaseFragment));

            // The currency prefix is bound, so it updates if the view model changes it after the
            // view is created.
            _bindingSet.Bind(_transactionAmountInput).For(v => v.PrefixText).To(vm => vm.CurrencyPrefix).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_odometerInput).For(c => c.Text).To(vm => vm.OdometerValue).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_odometerInput).For(v => v.BindError()).To(vm => vm.Errors["OdometerValue"]).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_fillLocationInput).For(c => c.Text).To(vm => vm.Location).WithClearBindingKey(nameof(FuelPurchaseFragment));

            // Only the location field's action icon is clickable for navigation; text typed into
            // the field still binds to Location.
            _bindingSet.Bind(_fillLocationInput.ActionIcon).For(v => v.BindClick()).To(vm => vm.NavigateToFillLocationCommand).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_volumeInput).For(c => c.Text).To(vm => vm.VolumeString).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_volumeInput).For(v => v.BindError()).To(vm => vm.Errors["VolumeString"]).WithClearBindingKey(nameof(FuelPurchaseFragment));

            // Both radio images run the same command, so the view model decides which unit becomes
            // selected.
            _bindingSet.Bind(_gallonsRadioButton).For(v => v.BindClick()).To(vm => vm.RadioButtonClicked).WithClearBindingKey(nameof(FuelPurchaseFragment));
            _bindingSet.Bind(_litresRadioButton).For(v => v.BindClick()).To(vm => vm.RadioButtonClicked).WithClearBindingKey(nameof(FuelPurchaseFragment));

            // The two maps are mirror images: with LitresSelected true the gallons image shows
            // unselected and the litres image selected, and with false the reverse, so exactly one
            // appears selected.
            _bindingSet.Bind(_gallonsRadioButton).For(v => v.BindDrawableId()).To(vm => vm.LitresSelected).WithDictionaryConversion(new Dictionary<bool, int>()
            {
                { true, Resource.Drawable.radio_button_unselected },
                { false, Resource.Drawable.radio_button_selected }
            }).WithClearBindingKey(nameof(FuelPurchaseFragment));
            
            _bindingSet.Bind(_litresRadioButton).For(v => v.BindDrawableId()).To(vm => vm.LitresSelected).WithDictionaryConversion(new Dictionary<bool, int>()
            {
                { true, Resource.Drawable.radio_button_selected },
                { false, Resource.Drawable.radio_button_unselected }
            }).WithClearBindingKey(nameof(FuelPurchaseFragment));

            // Drives the shake animation through the IsValid setter whenever the view model's
            // validity changes.
            _bindingSet.Bind(this).For(c => c.IsValid).To(vm => vm.IsValid).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_assetInput).For(v => v.BindClick()).To(vm => vm.SelectAssetCommand).WithClearBindingKey(nameof(FuelPurchaseFragment));

            // The asset field is read-only, so its name is written into the field's read-only text
            // view instead of its editable text.
            _bindingSet.Bind(_assetInput.ReadonlyTextView).For(c => c.Text).To(vm => vm.AssetName).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_assetInput).For(v => v.BindError()).To(vm => vm.Errors["AssetId"]).WithClearBindingKey(nameof(FuelPurchaseFragment));

            // Enabled and Alpha both follow CanSelectAsset; for example, false disables the click
            // and draws the field at half opacity (0.5), while true gives full opacity (1).
            _bindingSet.Bind(_assetInput).For(c => c.Enabled).To(vm => vm.CanSelectAsset).WithClearBindingKey(nameof(FuelPurchaseFragment));

            _bindingSet.Bind(_assetInput).For(c => c.Alpha).To(vm => vm.CanSelectAsset).WithDictionaryConversion(new Dictionary<bool, float>()
            {
                { true, 1f},
                { false, 0.5f}
            }).WithClearBindingKey(nameof(FuelPurchaseFragment));

            // No binding takes effect until Apply is called.
            _bindingSet.Apply();
        }

        /// <summary>
        /// Labels and types here are read from the view model once and are not bound, so later
        /// changes to those view model labels will not appear on screen.
        /// </summary>
        private void FindViewElements()
        {
            _purchaseDateInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.purchaseDateInput);
            _purchaseDateInput.TitleText = ViewModel.PurchaseDateLabel;
            _purchaseDateInput.FieldIsRequired = true;
            _purchaseDateInput.Type = TalsaTixInputField.InputType.Date;
            _purchaseDateInput.SetActionIconSource(Resource.Drawable.calendar);
            // The formats are set directly before binding so the fields display correctly on first
            // layout; the DateFormat bindings then keep them in step with the view model.
            _purchaseDateInput.DateFormat = ViewModel.DateDisplayFormat;

            // The time field uses the same date control with the Time input type and its own
            // display format.
            _purchaseTimeInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.purchaseTimeInput);
            _purchaseTimeInput.TitleText = ViewModel.PurchaseTimeLabel;
            _purchaseTimeInput.FieldIsRequired = true;
            _purchaseTimeInput.Type = TalsaTixInputField.InputType.Time;
            _purchaseTimeInput.DateFormat = ViewModel.TimeDisplayFormat;
            _purchaseTimeInput.SetActionIconSource(Resource.Drawable.time);

            // Disabled here so the fuel type stays display-only; its value comes from the
            // Placeholder binding.
            _fuelTypeInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.fuelTypeInput);
            _fuelTypeInput.TitleText = ViewModel.FuelTypeLabel;
            _fuelTypeInput.Placeholder = ViewModel.FuelType;
            _fuelTypeInput.Enabled = false;

            // Decimal input allows fractional money amounts, while the odometer below uses Numeric
            // input.
            _transactionAmountInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.transactionAmountInput);
            _transactionAmountInput.TitleText = ViewModel.TransactionAmountLabel;
            _transactionAmountInput.FieldIsRequired = true;
            _transactionAmountInput.Type = TalsaTixInputField.InputType.Decimal;

            _odometerInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.odometerInput);
            _odometerInput.TitleText = ViewModel.OdometerLabel;
            _odometerInput.FieldIsRequired = true;
            _odometerInput.Type = TalsaTixInputField.InputType.Numeric;

            // Left as plain Text input because the location can be typed or chosen through the
            // action icon's navigation command.
            _fillLocationInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.fillLocationInput);
            _fillLocationInput.TitleText = ViewModel.FillLocationLabel;
            _fillLocationInput.SetActionIconSource(Resource.Drawable.location);
            _fillLocationInput.Type = TalsaTixInputField.InputType.Text;

            // Static helper text shown under the location field, set once from the view model.
            _locationHelperText = _view.FindViewById<TextView>(Resource.Id.locationHelperText);
            _locationHelperText.Text = ViewModel.FillLocationInfoLabel;

            _volumeInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.volumeInput);
            _volumeInput.TitleText = ViewModel.VolumeLabel;
            _volumeInput.FieldIsRequired = true;
            _volumeInput.Type = TalsaTixInputField.InputType.Decimal;

            // The litres and gallons captions are fixed text; their radio images get their
            // drawables only from the bindings.
            _litresText = _view.FindViewById<TextView>(Resource.Id.litresText);
            _litresText.Text = ViewModel.LitresLabel;
            _litresRadioButton = _view.FindViewById<ImageView>(Resource.Id.litresRadioButton);

            _gallonsText = _view.FindViewById<TextView>(Resource.Id.gallonsText);
            _gallonsText.Text = ViewModel.GallonsLabel;
            _gallonsRadioButton = _view.FindViewById<ImageView>(Resource.Id.gallonsRadioButton);

            // The asset is chosen through SelectAssetCommand rather than typed, so the field is
            // read-only and shows a forward arrow; the title and placeholder use the same label.
            _assetInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.assetInput);
            _assetInput.FieldIsRequired = true;
            _assetInput.ReadOnly = true;
            _assetInput.SetActionIconSource(Resource.Drawable.arrow_forward);
            _assetInput.TitleText = ViewModel.AssetSelectLabel;
            _assetInput.Placeholder = ViewModel.AssetSelectLabel;
        }
    }
}
