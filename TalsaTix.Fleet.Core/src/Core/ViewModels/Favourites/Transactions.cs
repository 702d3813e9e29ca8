/*
 * Holds the two forms that record an asset transaction, a cost and a fuel purchase, and the rows
 * that show saved transactions in an asset's history. The shared base keeps the asset, set either
 * by Prepare from a detail screen or through the asset picker. It also holds the validation rules
 * and number parsing the forms share, and saves through the transaction service. After a save it
 * publishes DataChangedMessage for transactions, which an open detail screen takes as a cue to
 * reload its history. CostTypeViewModel is the single-choice list the cost form opens to pick its
 * type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Messenger;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.Validation;
using TalsaTix.Fleet.Core.ViewModels.DirtyCheckModels;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Assets;
using TalsaTix.Fleet.Core.ViewModels.RegionalSettings;
using TalsaTix.Fleet.Core.ViewModels.Selections;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.WebApi.Shared.Dto.Common;

namespace TalsaTix.Fleet.Core.ViewModels.Favourites.Transactions
{
    /// <summary>A form that records a transaction of an asset: the asset (given, or picked), when, and how much.</summary>
    public abstract class TransactionFormViewModel : FormViewModel, IMvxViewModel<FavouriteViewModel>
    {
        /// <summary>
        /// Zero means no asset is chosen; AssetRule rejects it.
        /// </summary>
        long _assetId;
        string _assetName;
        IMvxCommand _selectAsset;

        public void Prepare(FavouriteViewModel favourite)
        {
            // Given an asset, the form is fixed to it: CanSelectAsset turns false, which disables
            // the picker command.
            _assetId = favourite.FavouriteId;
            _assetName = favourite.Name;
            CanSelectAsset = false;
        }

        public long AssetId => _assetId;
        public string AssetName => _assetName ?? AssetSelectLabel;
        public bool CanSelectAsset { get; private set; } = true;
        public string AssetSelectLabel => Resources.AssetSelect;
        public DisplayFormat Format => DisplayFormat.Find(Settings.DisplayFormat);
        public string DateDisplayFormat => Format.ShortDatePattern;
        public string TimeDisplayFormat => Format.ShortTimePattern;
        public string CurrencyPrefix => DisplayFormat.CurrencySymbol(Settings.CurrencyCode);
        public IMvxCommand SelectAssetCommand => _selectAsset ??= new MvxAsyncCommand(async () =>
        {
            var asset = await NavigationService.Navigate<AssetsViewModel, bool, AssetViewModel>(true);
            // SetField reports whether the id changed, so picking the same asset again reloads
            // nothing.
            if (asset != null && SetField(ref _assetId, asset.Id, nameof(AssetId)))
            {
                _assetName = asset.Name;
                await RaisePropertyChanged(nameof(AssetName));
                // Runs after the name is raised, so a subclass such as the fuel form can load
                // details of the new asset.
                await AssetChosenAsync();
            }
        }, () => CanSelectAsset);

        /// <summary>What the form takes from the asset once it is chosen.</summary>
        protected virtual Task AssetChosenAsync() => Task.CompletedTask;

        protected Rule AssetRule => new Rule(nameof(AssetId), _assetId > 0, Resources.AssetRequired);
        /// <summary>
        /// The date's calendar day may be today or earlier; a missing or future date fails.
        /// </summary>
        protected static Rule DateRule(string field, DateTimeOffset? value) => new Rule(field, value.HasValue && value.Value.Date <= DateTime.Today, Resources.DateInvalid);
        protected static Rule RequiredRule(string field, DateTimeOffset? value) => new Rule(field, value.HasValue, Resources.FieldRequired);
        /// <summary>
        /// With positive the number must be above zero, otherwise zero passes too; text that does
        /// not parse always fails.
        /// </summary>
        protected static Rule NumberRule(string field, string text, bool positive = true) => new Rule(field, ParseNumber(text) is double n && (positive ? n > 0 : n >= 0), Resources.NumberInvalid);
        /// <summary>
        /// Commas become dots and parsing is culture-invariant, so 12,5 and 12.5 both give 12.5; a
        /// thousands separator becomes a second dot, so 1,234.5 does not parse.
        /// </summary>
        protected static double? ParseNumber(string text) =>
            double.TryParse(text?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : (double?)null;
        /// <summary>
        /// Takes the day from date and the time of day from time, keeping the date's offset: a date
        /// at midnight plus a time picked as 14:30 gives that day at 14:30. Both must have values,
        /// so it runs only after the rules that require them.
        /// </summary>
        protected static DateTimeOffset Combine(DateTimeOffset? date, DateTimeOffset? time) =>
            new DateTimeOffset(date.Value.Date + time.Value.TimeOfDay, date.Value.Offset);

        protected async Task AddAsync(TransactionDto transaction)
        {
            // The asset is set here, so the forms build the transaction without it.
            transaction.AssetId = _assetId;
            await Get<ITransactionService>().AddTransactionAsync(transaction);
            // FavouriteDetailViewModel sets its ForceRefreshTripData flag on this message.
            Publish(DataChangedMessage.Transactions);
            Constants.Analytics.AnalyticsEvents.Track(Constants.Analytics.AnalyticsEvents.TransactionAdded, transaction.IsFuel ? "fuel" : "cost");
            UserInteraction.ToastAlert(Resources.SavedMessage);
        }
    }

    public class CostsViewModel : TransactionFormViewModel
    {
        /// <summary>
        /// Date and time start at the moment the form is created.
        /// </summary>
        DateTimeOffset? _date = DateTimeOffset.Now, _time = DateTimeOffset.Now;
        string _amount, _comments;
        IdNameDto _costType;
        IMvxCommand _costTypeCommand;

        public override string PageTitle => Resources.CostsTitle;
        public MvxInteraction OnInputError { get; } = new MvxInteraction();
        public DateTimeOffset? TransactionDate { get => _date; set => SetField(ref _date, value); }
        public DateTimeOffset? TransactionTime { get => _time; set => SetField(ref _time, value); }
        public string TransactionAmount { get => _amount; set => SetField(ref _amount, value); }
        public string TransactionType => _costType?.Name;
        public string Comments { get => _comments; set => SetField(ref _comments, value); }
        public string TransactionDateLabel => Resources.TransactionDate;
        public string TransactionTimeLabel => Resources.TransactionTime;
        public string TransactionAmountLabel => Resources.TransactionAmount;
        public string CommentsLabel => Resources.Comments;

        public IMvxCommand CostTypeCommand => _costTypeCommand ??= new MvxAsyncCommand(async () =>
        {
            var picked = await NavigationService.Navigate<CostTypeViewModel, bool, SelectableItem>(true);
            // Only an IdNameDto value is taken; a cancelled pick or another value leaves the type
            // as it was.
            if (picked?.Value is IdNameDto type && SetField(ref _costType, type, nameof(TransactionType)))
                await RaisePropertyChanged(nameof(TransactionType));
        });

        protected override bool Validate()
        {
            var valid = Validate(DateRule(nameof(TransactionDate), _date), RequiredRule(nameof(TransactionTime), _time),
                NumberRule(nameof(TransactionAmount), _amount), new Rule(nameof(TransactionType), _costType != null, Resources.FieldRequired), AssetRule);
            // OnInputError lets the view react once to any failed rule.
            if (!valid)
                OnInputError.Raise();
            return valid;
        }

        /// <summary>
        /// Reads _costType and the parsed amount without checks; they hold values only once
        /// Validate has passed.
        /// </summary>
        protected override Task SaveChangesAsync() => AddAsync(new TransactionDto
        {
            Date = Combine(_date, _time), CostTypeId = _costType.Id, TypeName = _costType.Name, Amount = (decimal)ParseNumber(_amount).Value, Comments = _comments
        });
    }

    public class CostTypeViewModel : SelectionListViewModel<SelectableItem>
    {
        protected override bool SingleChoice => true;
        public override string PageTitle => Resources.TransactionType;

        /// <summary>
        /// No type starts selected; with SingleChoice the list closes with the item on the first
        /// tap.
        /// </summary>
        protected override async Task<IEnumerable<SelectableItem>> FetchAsync(bool refresh) =>
            Options(await Get<ITransactionService>().GetCostTypesAsync() ?? new List<IdNameDto>(), t => t.Name, t => false);
    }

    /// <summary>A cost in an asset's history.</summary>
    public class CostViewModel : ITripDataModel
    {
        public CostViewModel(TransactionDto dto) { Dto = dto; }
        public TransactionDto Dto { get; }
        /// <summary>
        /// BuildRows groups and sorts history rows by this value.
        /// </summary>
        public DateTimeOffset SortTime => Dto.Date;
        public string TransactionType => Dto.TypeName;
        public string TransactionAmount => DisplayFormat.Money(Dto.Amount);
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Favourites.Fuel
{
    using TalsaTix.Fleet.Core.ViewModels.Favourites.Transactions;

    public class FuelPurchaseViewModel : TransactionFormViewModel
    {
        DateTimeOffset? _date = DateTimeOffset.Now, _time = DateTimeOffset.Now;
        string _amount, _odometer, _location, _volume, _fuelType;
        /// <summary>
        /// Litres by default; the saved VolumeInGallons is its inverse.
        /// </summary>
        bool _litres = true;
        IMvxCommand _fillLocation, _radioButton;

        public override string PageTitle => Resources.FuelPurchaseTitle;
        public DateTimeOffset? PurchaseDate { get => _date; set => SetField(ref _date, value); }
        public DateTimeOffset? PurchaseTime { get => _time; set => SetField(ref _time, value); }
        /// <summary>
        /// The unknown label shows only on screen; a missing type is saved as null.
        /// </summary>
        public string FuelType { get => _fuelType ?? Resources.FuelTypeUnknown; private set => SetProperty(ref _fuelType, value); }
        public string TransactionCurrencyValue { get => _amount; set => SetField(ref _amount, value); }
        public string OdometerValue { get => _odometer; set => SetField(ref _odometer, value); }
        public string Location { get => _location; set => SetField(ref _location, value); }
        public string VolumeString { get => _volume; set => SetField(ref _volume, value); }
        public bool LitresSelected { get => _litres; set => SetField(ref _litres, value); }
        public IMvxCommand RadioButtonClicked => _radioButton ??= new MvxCommand(() => LitresSelected = !LitresSelected);
        /// <summary>Fills the location with the asset's last known address.</summary>
        public IMvxCommand NavigateToFillLocationCommand => _fillLocation ??= new MvxAsyncCommand(() => RunAsync(async () =>
            Location = (await Get<IAssetService>().GetPositionAsync(AssetId, false))?.Address ?? Location));

        public string PurchaseDateLabel => Resources.PurchaseDate;
        public string PurchaseTimeLabel => Resources.PurchaseTime;
        public string FuelTypeLabel => Resources.FuelType;
        public string TransactionAmountLabel => Resources.TransactionAmount;
        public string OdometerLabel => Resources.Odometer;
        public string FillLocationLabel => Resources.FillLocation;
        public string FillLocationInfoLabel => Resources.FillLocationInfo;
        public string VolumeLabel => Resources.Volume;
        public string LitresLabel => Resources.Litres;
        public string GallonsLabel => Resources.Gallons;

        /// <summary>
        /// With an asset set by Prepare its fuel type loads at once; otherwise it waits for the
        /// picker.
        /// </summary>
        public override Task Initialize() => AssetId > 0 ? AssetChosenAsync() : Task.CompletedTask;

        protected override Task AssetChosenAsync() => RunAsync(async () => FuelType = (await Get<IAssetService>().GetAssetAsync(AssetId))?.FuelType);

        /// <summary>
        /// The odometer may be zero but must be a number; amount and volume must be above zero.
        /// </summary>
        protected override bool Validate() => Validate(DateRule(nameof(PurchaseDate), _date), RequiredRule(nameof(PurchaseTime), _time),
            NumberRule(nameof(TransactionCurrencyValue), _amount), NumberRule(nameof(OdometerValue), _odometer, false), NumberRule(nameof(VolumeString), _volume), AssetRule);

        protected override Task SaveChangesAsync() => AddAsync(new TransactionDto
        {
            IsFuel = true, Date = Combine(_date, _time), TypeName = _fuelType, Amount = (decimal)ParseNumber(_amount).Value,
            Odometer = ParseNumber(_odometer), Volume = ParseNumber(_volume), VolumeInGallons = !_litres, Location = _location
        });
    }

    /// <summary>A fuel purchase in an asset's history.</summary>
    public class FuelPurchaseItemViewModel : ITripDataModel
    {
        public FuelPurchaseItemViewModel(TransactionDto dto) { Dto = dto; }
        public TransactionDto Dto { get; }
        public DateTimeOffset SortTime => Dto.Date;
        /// <summary>
        /// Up to two decimals with no trailing zeros, so 40.50 shows as 40.5, followed by the
        /// litres or gallons label.
        /// </summary>
        public string VolumeString => $"{Dto.Volume:0.##} {(Dto.VolumeInGallons ? Resources.Gallons : Resources.Litres)}";
        public string TransactionCurrencyValue => DisplayFormat.Money(Dto.Amount);
    }
}
