/*
 * Shows an Android screen for entering a cost transaction, with date, time, amount, type, asset
 * and comment fields, hosted in the navigation container's content frame. OnCreateView takes the
 * root view from the base class, loads a shake animation and configures each field once with
 * labels, input types and icons read from the view model. OnResume then rebuilds every MvvmCross
 * binding so values, validation errors and commands follow the view model. FindViewElements reads
 * ViewModel and caches the fields that the bindings use, so it has to run before BindViewElements.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Transactions;
using TalsaTix.Fleet.Language;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using Android.Views.Animations;

namespace TalsaTix.Fleet.Droid.Views.Favourites.Transactions
{
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, true)]
    public class CostsFragment : BaseFragment<CostsViewModel>, IOnBackListener
    {
        private View _view;
        private Animation _shakeAnimation;

        private TalsaTixInputField _purchaseDateInput;
        private TalsaTixInputField _purchaseTimeInput;

        private LinearLayout _contentContainer;
        private TalsaTixInputField _transactionAmountInput;
        private TalsaTixInputField _transactionTypeInput;

        private TalsaTixInputField _commentInput;
        private TalsaTixInputField _assetInput;

        /// <summary>
        /// Holds the interaction whose Requested event this fragment is currently subscribed to, so
        /// the handler can be detached when the binding assigns a new one.
        /// </summary>
        private MvxInteraction _onInputError;

        protected override int FragmentLayoutId => Resource.Layout.fragment_costs;

        /// <summary>
        /// Receives the view model's IsLoading through the binding set.
        /// </summary>
        public bool IsLoading { get; set; }
        public MvxInteraction OnInputError
        {
            get => _onInputError;
            set
            {
                // Detaches from the previous interaction first, so rebinding on each resume leaves
                // only one subscription and a single error causes only one shake.
                if (_onInputError != null)
                    _onInputError.Requested -= HandleInputError;

                _onInputError = value;
                _onInputError.Requested += HandleInputError;
            }
        }

        private void HandleInputError(object sender, EventArgs e)
        {
            // Runs each time the view model raises its input-error interaction, shaking the whole
            // form container instead of a single field.
            _contentContainer.StartAnimation(_shakeAnimation);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The root view is kept because FindViewElements looks up every child field from it.
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            _shakeAnimation = AnimationUtils.LoadAnimation(this.Context, Resource.Animation.shake);

            FindViewElements();
            return _view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Bindings are rebuilt on every resume and not once in OnCreateView.
            BindViewElements();
        }

        private void BindViewElements()
        {
            // Removes the bindings from an earlier resume so that each target is bound only once.
            this.ClearAllBindings();

            var set = this.CreateBindingSet<CostsFragment, CostsViewModel>();

            set.Bind(this).For(v => v.IsLoading).To(vm => vm.IsLoading);

            // OneWay: the view model supplies the interaction and this fragment never pushes a
            // value back.
            set.Bind(this).For(v => v.OnInputError).To(vm => vm.OnInputError).OneWay();

            // Each field's error text comes from the view model's Errors dictionary, keyed by the
            // name of the property the field edits.
            set.Bind(_purchaseDateInput).For(v => v.BindError()).To(vm => vm.Errors["TransactionDate"]);
            set.Bind(_purchaseDateInput).For(v => v.DateFormat).To(vm => vm.DateDisplayFormat);
            set.Bind(_purchaseDateInput).For(v => v.BindDate()).To(vm => vm.TransactionDate);

            set.Bind(_purchaseTimeInput).For(v => v.BindDate()).To(vm => vm.TransactionTime);
            set.Bind(_purchaseTimeInput).For(v => v.BindError()).To(vm => vm.Errors["TransactionTime"]);
            set.Bind(_purchaseTimeInput).For(v => v.DateFormat).To(vm => vm.TimeDisplayFormat);

            set.Bind(_transactionAmountInput).For(v => v.PrefixText).To(vm => vm.CurrencyPrefix);
            set.Bind(_transactionAmountInput).For(v => v.Text).To(vm => vm.TransactionAmount);
            set.Bind(_transactionAmountInput).For(v => v.BindError()).To(vm => vm.Errors["TransactionAmount"]);

            set.Bind(_transactionTypeInput).For(v => v.BindClick()).To(vm => vm.CostTypeCommand);
            set.Bind(_transactionTypeInput).For(v => v.ReadonlyTextValue).To(vm => vm.TransactionType);
            set.Bind(_transactionTypeInput).For(v => v.BindError()).To(vm => vm.Errors["TransactionType"]);

            set.Bind(_commentInput).For(v => v.Text).To(vm => vm.Comments);

            set.Bind(_assetInput).For(v => v.BindClick()).To(vm => vm.SelectAssetCommand);
            // Asset text is bound to the inner read-only text view, while the type field uses
            // ReadonlyTextValue.
            set.Bind(_assetInput.ReadonlyTextView).For(v => v.Text).To(vm => vm.AssetName);
            set.Bind(_assetInput).For(v => v.BindError()).To(vm => vm.Errors["AssetId"]);
            set.Bind(_assetInput).For(v => v.Enabled).To(vm => vm.CanSelectAsset);
            // The dictionary maps CanSelectAsset to an opacity: true gives 1 (fully opaque) and
            // false gives 0.5, so a locked asset field looks faded as well as being disabled.
            set.Bind(_assetInput).For(v => v.Alpha).To(vm => vm.CanSelectAsset).WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, float>
            {
                { true, 1 },
                { false, 0.5f }
            });

            set.Apply();
        }

        private void FindViewElements()
        {
            _purchaseDateInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.etPurchaseDate);
            // Labels and placeholders are set once here and are not bound, so they are read from
            // the view model only when the view is created.
            _purchaseDateInput.TitleText = ViewModel.TransactionDateLabel;
            _purchaseDateInput.FieldIsRequired = true;
            _purchaseDateInput.Type = TalsaTixInputField.InputType.Date;
            _purchaseDateInput.SetActionIconSource(Resource.Drawable.icCalendar);
            // The format is set now and bound again later, so the field already has a format
            // before the bindings are applied in OnResume.
            _purchaseDateInput.DateFormat = ViewModel.DateDisplayFormat;

            _purchaseTimeInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.etPurchaseTime);
            _purchaseTimeInput.TitleText = ViewModel.TransactionTimeLabel;
            _purchaseTimeInput.FieldIsRequired = true;
            _purchaseTimeInput.Type = TalsaTixInputField.InputType.Time;
            _purchaseTimeInput.SetActionIconSource(Resource.Drawable.icTimepicker);
            _purchaseTimeInput.DateFormat = ViewModel.TimeDisplayFormat;

            _contentContainer = _view.FindViewById<LinearLayout>(Resource.Id.content_container);
            _transactionAmountInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.tfTransactionAmount);
            _transactionAmountInput.TitleText = ViewModel.TransactionAmountLabel;
            _transactionAmountInput.Type = TalsaTixInputField.InputType.Decimal;
            // The amount accepts decimal input with at most two decimal places.
            _transactionAmountInput.MaxDecimalPlaces = 2;
            _transactionAmountInput.FieldIsRequired = true;

            _transactionTypeInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.etTransactionType);
            _transactionTypeInput.FieldIsRequired = true;
            // Type and asset are read-only. They are filled through the click-bound
            // CostTypeCommand and SelectAssetCommand, and their displayed text comes from the view
            // model.
            _transactionTypeInput.ReadOnly = true;
            _transactionTypeInput.SetActionIconSource(Resource.Drawable.ic_arrow_down);
            // The type field takes its title and placeholder from LanguageResolver instead of the
            // view model.
            _transactionTypeInput.TitleText = LanguageResolver.TransactionType;
            _transactionTypeInput.Placeholder = LanguageResolver.TransactionTypeSelect;

            _assetInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.assetInput);
            _assetInput.FieldIsRequired = true;
            _assetInput.ReadOnly = true;
            _assetInput.SetActionIconSource(Resource.Drawable.ic_arrow_down);
            _assetInput.TitleText = ViewModel.AssetSelectLabel;
            _assetInput.Placeholder = ViewModel.AssetSelectLabel;

            _commentInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.ccCostsComment);
            // The comment field is not marked as required.
            _commentInput.TitleText = ViewModel.CommentsLabel;
        }
    }
}
