/*
 * Asset and driver selection items, the asset create/edit form, and its picker screens.
 * CreateAssetViewModel wraps an AssetDetailsDto in AssetEditModel and marks the form dirty
 * whenever the model raises PropertyChanged. Each picker (type, site, driver, country, fuel type,
 * tracking icon) returns an item that is written into the DTO. Prepare receives the favourite id,
 * and Initialize, which MvvmCross calls after Prepare, loads the asset only when that id is above
 * 0. Saving validates three fields, sends the DTO, clears the favourites store and publishes an
 * Assets change; TrackingIconViewModel keeps one selected icon and one selected colour and returns
 * them on Done.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Data;
using TalsaTix.Fleet.Core.Messenger;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.Validation;
using TalsaTix.Fleet.Core.ViewModels.Asset.Maps;
using TalsaTix.Fleet.Core.ViewModels.Common;
using TalsaTix.Fleet.Core.ViewModels.DirtyCheckModels;
using TalsaTix.Fleet.Core.ViewModels.Equipments;
using TalsaTix.Fleet.Core.ViewModels.Selections;
using TalsaTix.Fleet.Data.Equipments.Responses;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities;
using TalsaTix.Fleet.Utilities.Constants;
using TalsaTix.Fleet.Utilities.Platform.PictureChooser;
using TalsaTix.Fleet.Utilities.Platform.Scanner;
using TalsaTix.Fleet.WebApi.Shared.Dto.Common;

namespace TalsaTix.Fleet.Core.ViewModels.Favourites.Assets
{
    /// <summary>An asset or driver in a selection list.</summary>
    public abstract class FavouriteItemViewModel : SelectableItem
    {
        /// <summary>
        /// Copies the entity's display fields into the SelectableItem members and keeps the entity
        /// so subclasses can read more from it.
        /// </summary>
        protected FavouriteItemViewModel(FavouriteEntity entity)
        {
            Entity = entity;
            Id = entity.Id;
            Name = entity.Name;
            Description = entity.Description;
            ImageUrl = entity.ImageUrl;
            SiteName = entity.SiteName;
        }

        public FavouriteEntity Entity { get; }
    }

    /// <summary>An asset in a selection list.</summary>
    public class AssetViewModel : FavouriteItemViewModel
    {
        public AssetViewModel(FavouriteEntity entity) : base(entity) { }
        /// <summary>
        /// Read straight from the entity on each access.
        /// </summary>
        public AssetTypeResponse AssetType => Entity.AssetType;
    }

    /// <summary>A driver in a selection list (the selection adapter tells it from an asset).</summary>
    public class DriverViewModel : FavouriteItemViewModel
    {
        public DriverViewModel(FavouriteEntity entity) : base(entity) { }
    }

    /// <summary>
    /// Wraps a single string in an object; Odometer builds a new one on each read.
    /// </summary>
    public class TextValue
    {
        public string Value { get; set; }
    }

    /// <summary>The asset being created or edited, over the server's asset details.</summary>
    public class AssetEditModel : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Every setter writes straight into Dto and raises PropertyChanged, so the saved DTO is
        /// the edited one and each edit marks the form dirty.
        /// </summary>
        public AssetEditModel(AssetDetailsDto dto) { Dto = dto; }
        public AssetDetailsDto Dto { get; }
        public string Description { get => Dto.Description; set { Dto.Description = value; RaisePropertyChanged(); } }
        public string RegistrationNumber { get => Dto.RegistrationNumber; set { Dto.RegistrationNumber = value; RaisePropertyChanged(); } }
        public string FleetNumber { get => Dto.FleetNumber; set { Dto.FleetNumber = value; RaisePropertyChanged(); } }
        public string AssetCode { get => Dto.AssetCode; set { Dto.AssetCode = value; RaisePropertyChanged(); } }
        public string Vin { get => Dto.Vin; set { Dto.Vin = value; RaisePropertyChanged(); } }
        public string Make { get => Dto.Make; set { Dto.Make = value; RaisePropertyChanged(); } }
        public string Model { get => Dto.Model; set { Dto.Model = value; RaisePropertyChanged(); } }
        /// <summary>
        /// Text that does not parse, including empty text, stores null; "2019" stores 2019, while
        /// "20x9" stores null and then reads back as null.
        /// </summary>
        public string Year { get => Dto.Year?.ToString(); set { Dto.Year = int.TryParse(value, out var y) ? y : (int?)null; RaisePropertyChanged(); } }
        public string EngineNumber { get => Dto.EngineNumber; set { Dto.EngineNumber = value; RaisePropertyChanged(); } }
        /// <summary>
        /// Parsed with the current culture; text that does not parse clears the value.
        /// </summary>
        public string TargetFuelConsumption { get => Dto.TargetFuelConsumption?.ToString(); set { Dto.TargetFuelConsumption = double.TryParse(value, out var f) ? f : (double?)null; RaisePropertyChanged(); } }
        public string Colour { get => Dto.Colour; set { Dto.Colour = value; RaisePropertyChanged(); } }
        public string AdditionalMobileDevice { get => Dto.AdditionalMobileDevice; set { Dto.AdditionalMobileDevice = value; RaisePropertyChanged(); } }
        public string Notes { get => Dto.Notes; set { Dto.Notes = value; RaisePropertyChanged(); } }
        public string Imei { get => Dto.Imei; set { Dto.Imei = value; RaisePropertyChanged(); } }
        public string AccountNumber { get => Dto.AccountNumber; set { Dto.AccountNumber = value; RaisePropertyChanged(); } }
        /// <summary>
        /// A fresh object on each read that is not linked back to Dto; OdometerText is the writable
        /// path.
        /// </summary>
        public TextValue Odometer => new TextValue { Value = Dto.Odometer?.ToString() };
        public string OdometerText { get => Dto.Odometer?.ToString(); set { Dto.Odometer = double.TryParse(value, out var o) ? o : (double?)null; RaisePropertyChanged(); } }
        /// <summary>
        /// These read-only pass-throughs change only when the view model writes Dto and raises the
        /// change itself.
        /// </summary>
        public string Icon => Dto.Icon;
        public string IconColour => Dto.IconColour;
        public string ImageUrl => Dto.ImageUrl;
        public byte[] SelectedAssetImage => Dto.Image;
        /// <summary>
        /// Set by DeletePictureCommand and cleared when a new picture is set; SaveChangesAsync
        /// clears ImageUrl when it is true.
        /// </summary>
        public bool IsDeletedAssetImage { get; set; }
        public AssetTypeResponse AssetType { get; set; }
        /// <summary>
        /// For example, "Heavy-Truck.JPG" becomes "heavy_truck"; the result is null when the type
        /// or its image is null.
        /// </summary>
        public string AssetTypeImage => AssetType?.Image?.ToLowerInvariant().Replace("-", "_").Replace(".jpg", "");
        /// <summary>
        /// These display names are set by the pickers and are not sent in Dto.
        /// </summary>
        public string SiteName { get; set; }
        public string DefaultDriverName { get; set; }
        public string CountryName { get; set; }
        public ThresholdsDto Thresholds => Dto.Thresholds;
    }

    /// <summary>Creates an asset (or edits one): details, type, tracking icon, photo, unit (IMEI) and alert thresholds.</summary>
    public class CreateAssetViewModel : FormViewModel, IMvxViewModel<FavouriteViewModel>
    {
        /// <summary>
        /// A shared instance that is only ever copied, so editing an asset's thresholds never
        /// changes the defaults.
        /// </summary>
        static readonly ThresholdsDto DefaultThresholds = new ThresholdsDto { Overspeeding = 120, HarshBraking = 0.45, HarshAcceleration = 0.4 };
        /// <summary>
        /// Stays 0 when creating; Prepare sets it to the favourite's id when editing.
        /// </summary>
        long _editId;
        bool _setIcon, _isAssetDetailsSelected = true;
        IMvxCommand _icon, _type, _site, _driver, _country, _fuelType, _takePicture, _choosePicture, _deletePicture, _scanImei, _revert, _detailsTab, _unitTab;

        /// <summary>
        /// A new asset starts with a copy of the default thresholds and the default icon and
        /// colour.
        /// </summary>
        public CreateAssetViewModel() => SetAsset(new AssetDetailsDto { Thresholds = Copy(DefaultThresholds), Icon = AssetIcon.DefaultAssetIcon.Key, IconColour = AssetIcon.DefaultAssetIconColour.Key });

        void SetAsset(AssetDetailsDto dto)
        {
            Asset = new AssetEditModel(dto);
            // Subscribes to the new model only, so any change on the current Asset sets IsDirty.
            Asset.PropertyChanged += (s, e) => IsDirty = true;
            RaisePropertyChanged(nameof(Asset));
        }

        public void Prepare(FavouriteViewModel favourite) => _editId = favourite.FavouriteId;
        public override string PageTitle => IsEditing ? Resources.EditAssetTitle : Resources.CreateAssetTitle;
        /// <summary>
        /// Any id above 0 means an existing asset is being edited.
        /// </summary>
        public bool IsEditing => _editId > 0;
        public AssetEditModel Asset { get; private set; }
        /// <summary>
        /// Reflects Errors as last filled by Validate.
        /// </summary>
        public bool IsModelValid => !Errors.HasErrors;
        /// <summary>Raised (true) each time the tracking icon changes, for the view to draw it.</summary>
        public bool SetIcon { get => _setIcon; private set => SetProperty(ref _setIcon, value); }
        public bool IsAssetDetailsSelected { get => _isAssetDetailsSelected; set => SetProperty(ref _isAssetDetailsSelected, value); }

        public IMvxCommand AssetDetailsTabCommand => _detailsTab ??= new MvxCommand(() => IsAssetDetailsSelected = true);
        public IMvxCommand UnitActivationTabCommand => _unitTab ??= new MvxCommand(() => IsAssetDetailsSelected = false);
        /// <summary>
        /// The current icon and colour preselect the picker, and a null result means the user left
        /// without saving.
        /// </summary>
        public IMvxCommand TrackingIconCommand => _icon ??= new MvxAsyncCommand(async () =>
        {
            var picked = await NavigationService.Navigate<TrackingIconViewModel, TrackingIconSelection, TrackingIconSelection>(new TrackingIconSelection(Asset.Icon, Asset.IconColour));
            if (picked != null)
            {
                // Icon has no setter on the model, so the DTO is written directly and Changed
                // raises the notification, which also marks the form dirty.
                Asset.Dto.Icon = picked.Icon;
                Asset.Dto.IconColour = picked.Colour;
                Changed(nameof(Asset.Icon));
                // Setting true and then false makes a pulse; because SetProperty skips equal
                // values, returning to false lets the next change raise true again.
                SetIcon = true;
                SetIcon = false;
            }
        });
        public IMvxCommand AssetTypeCommand => _type ??= Pick<AssetTypeSelectionViewModel, SelectableItem>(item =>
        {
            // AssetTypeSelectionViewModel puts the AssetTypeResponse in Value, so this cast
            // recovers it.
            Asset.AssetType = (AssetTypeResponse)item.Value;
            Asset.Dto.AssetTypeId = Asset.AssetType.Id;
            Errors[nameof(Asset.AssetType)] = null;
            // Takes the type's default icon only when the DTO has no icon yet.
            Asset.Dto.Icon ??= Asset.AssetType.DefaultIcon;
        });
        /// <summary>
        /// Each picker writes the id into the DTO and the display name into the model; Pick then
        /// raises the model's changes.
        /// </summary>
        public IMvxCommand SiteCommand => _site ??= Pick<SitesViewModel, SelectableItem>(item => { Asset.Dto.SiteId = item.Id; Asset.SiteName = item.Name; });
        public IMvxCommand DefaultUserCommand => _driver ??= Pick<DriversViewModel, DriverViewModel>(item => { Asset.Dto.DefaultDriverId = item.Id; Asset.DefaultDriverName = item.Name; });
        public IMvxCommand CountryCommand => _country ??= Pick<Common.CountryViewModel, SelectableItem>(item => { Asset.Dto.CountryCode = item.Code; Asset.CountryName = item.Name; });
        /// <summary>
        /// The fuel type is stored by its name.
        /// </summary>
        public IMvxCommand FuelTypeCommand => _fuelType ??= Pick<FuelTypeSelectionViewModel, SelectableItem>(item => Asset.Dto.FuelType = item.Name);
        /// <summary>
        /// The picture chooser gets this view model; SetPictureAsync ignores a null or empty
        /// result.
        /// </summary>
        public IMvxCommand TakePictureCommand => _takePicture ??= new MvxAsyncCommand(() => SetPictureAsync(Get<IPictureChooser>().TakePictureAsync(this)));
        public IMvxCommand ChoosePictureCommand => _choosePicture ??= new MvxAsyncCommand(() => SetPictureAsync(Get<IPictureChooser>().ChoosePictureFromLibraryAsync(this)));
        public IMvxCommand DeletePictureCommand => _deletePicture ??= new MvxCommand(() =>
        {
            Asset.Dto.Image = null;
            Asset.IsDeletedAssetImage = true;
            Changed(nameof(Asset.AssetTypeImage)); // the view redraws its picture when the image it binds changes
        });
        public IMvxCommand ScanImeiCommand => _scanImei ??= new MvxAsyncCommand(async () =>
        {
            // A cancelled or empty scan leaves the IMEI unchanged.
            var imei = await Get<IBarcodeScanner>().ScanAsync();
            if (!string.IsNullOrEmpty(imei))
            {
                // Going through the setter raises PropertyChanged, so the form is marked dirty;
                // Validate checks the value's format later.
                Asset.Imei = imei;
            }
        });
        public IMvxCommand RevertThresholdsCommand => _revert ??= new MvxCommand(() =>
        {
            // A fresh copy is assigned, so the defaults are never shared with the DTO.
            Asset.Dto.Thresholds = Copy(DefaultThresholds);
            Changed(nameof(Asset.Thresholds));
        });

        /// <summary>
        /// Copies the thresholds field by field into a new object.
        /// </summary>
        static ThresholdsDto Copy(ThresholdsDto t) => new ThresholdsDto { Overspeeding = t.Overspeeding, HarshBraking = t.HarshBraking, HarshAcceleration = t.HarshAcceleration };

        /// <summary>
        /// Clears the field's error before raising the change on Asset, so the view drops the stale
        /// message; the raise also marks the form dirty.
        /// </summary>
        void Changed(string field)
        {
            Errors[field] = null;
            Asset.RaisePropertyChanged(field);
        }

        /// <summary>
        /// Builds a command that opens TPicker with true and waits for the item it returns.
        /// </summary>
        IMvxCommand Pick<TPicker, TItem>(System.Action<TItem> apply) where TPicker : IMvxViewModel<bool, TItem> where TItem : SelectableItem =>
            new MvxAsyncCommand(async () =>
            {
                var item = await NavigationService.Navigate<TPicker, bool, TItem>(true);
                // A null item means the picker was closed without a choice.
                if (item == null)
                    return;
                apply(item);
                // Refreshes every binding on the model after apply has written the DTO; the
                // notification also marks the form dirty.
                await Asset.RaiseAllPropertiesChanged();
            });

        async Task SetPictureAsync(Task<byte[]> picking)
        {
            var image = await picking;
            // A null result or an empty array (a cancelled pick) fails this test and leaves the
            // picture unchanged.
            if (image?.Length > 0)
            {
                Asset.Dto.Image = image;
                Asset.IsDeletedAssetImage = false;
                Changed(nameof(Asset.AssetTypeImage)); // the view redraws its picture when the image it binds changes
            }
        }

        /// <summary>
        /// Create mode loads nothing; edit mode loads the asset and the type list inside RunAsync.
        /// </summary>
        public override Task Initialize() => IsEditing
            ? RunAsync(async () =>
            {
                var dto = await Get<IAssetService>().GetAssetAsync(_editId);
                var types = await Get<IAssetService>().GetAssetTypesAsync();
                SetAsset(dto);
                // A null type list or no matching id leaves AssetType null, which Validate then
                // reports as required.
                Asset.AssetType = types?.FirstOrDefault(t => t.Id == dto.AssetTypeId);
                // Resets the flag so the freshly loaded values count as unchanged.
                IsDirty = false;
            })
            : Task.CompletedTask;

        protected override bool Validate()
        {
            // The IMEI passes when empty, or when it is exactly 15 digits because && binds tighter
            // than ||; 14 digits, or 15 characters with a letter, fail.
            Validate(new Rule(nameof(Asset.Description), !string.IsNullOrWhiteSpace(Asset.Description), Resources.FieldRequired),
                new Rule(nameof(Asset.AssetType), Asset.AssetType != null, Resources.FieldRequired),
                new Rule(nameof(Asset.Imei), string.IsNullOrEmpty(Asset.Imei) || Asset.Imei.Length == 15 && Asset.Imei.All(char.IsDigit), Resources.ImeiInvalid));
            // IsModelValid is computed from Errors, so it is raised after Validate for the view to
            // refresh.
            RaisePropertyChanged(nameof(IsModelValid));
            return IsModelValid;
        }

        protected override async Task SaveChangesAsync()
        {
            // With the image deleted, the DTO carries neither image bytes nor a URL.
            if (Asset.IsDeletedAssetImage)
                Asset.Dto.ImageUrl = null;
            await Get<IAssetService>().SaveAssetAsync(Asset.Dto);
            // The favourites store is cleared and Assets published only after SaveAssetAsync
            // returns, so a failed save leaves both untouched.
            Get<IFavouritesStore>().Clear();
            Publish(DataChangedMessage.Assets);
            Constants.Analytics.AnalyticsEvents.Track(Constants.Analytics.AnalyticsEvents.AssetSaved);
            UserInteraction.ToastAlert(Resources.SavedMessage);
        }
    }

}

namespace TalsaTix.Fleet.Core.ViewModels.Equipments
{
    public class AssetTypeSelectionViewModel : SelectionListViewModel<SelectableItem>
    {
        protected override bool SingleChoice => true;
        public override string PageTitle => Resources.AssetType;

        /// <summary>
        /// A null type list gives an empty list; Value carries the full type for AssetTypeCommand
        /// to read.
        /// </summary>
        protected override async Task<IEnumerable<SelectableItem>> FetchAsync(bool refresh) =>
            (await Get<IAssetService>().GetAssetTypesAsync() ?? new List<AssetTypeResponse>())
                .Select(t => new SelectableItem { Id = t.Id, Name = t.Name, Value = t, ImageUrl = t.Image });
    }

}

namespace TalsaTix.Fleet.Core.ViewModels.Favourites.Assets
{
    public class FuelTypeSelectionViewModel : SelectionListViewModel<SelectableItem>
    {
        protected override bool SingleChoice => true;
        public override string PageTitle => Resources.FuelType;

        /// <summary>
        /// No fuel type is preselected because the last argument always returns false.
        /// </summary>
        protected override async Task<IEnumerable<SelectableItem>> FetchAsync(bool refresh) =>
            Options(await Get<IAssetService>().GetFuelTypesAsync() ?? new List<string>(), f => f, f => false);
    }
}

namespace TalsaTix.Fleet.Core.ViewModels
{
    /// <summary>
    /// An immutable icon and colour pair passed into the icon picker and returned from it.
    /// </summary>
    public class TrackingIconSelection
    {
        public TrackingIconSelection(string icon, string colour)
        {
            Icon = icon;
            Colour = colour;
        }

        public string Icon { get; }
        public string Colour { get; }
    }

    public class TrackingColourEntityViewModel : MvxNotifyPropertyChanged
    {
        bool _selected;
        public TrackingColourEntityViewModel(string colour) { Colour = colour; }
        public string Colour { get; }
        public bool Selected { get => _selected; set => SetProperty(ref _selected, value); }
    }

    public class TrackingIconEntityViewModel : MvxNotifyPropertyChanged
    {
        bool _selected;

        /// <summary>
        /// Colour is a delegate that is evaluated on every read, so each icon uses the colour
        /// currently selected, or null when none is.
        /// </summary>
        public TrackingIconEntityViewModel(string icon, System.Func<TrackingColourEntityViewModel> colour)
        {
            Icon = icon;
            Colour = colour;
        }

        public string Icon { get; }
        /// <summary>The colour the icon is drawn in: the one chosen on the screen.</summary>
        public System.Func<TrackingColourEntityViewModel> Colour { get; }
        /// <summary>
        /// Returns the item itself, so raising PropertyChanged for Instance makes bindings on the
        /// whole item read it again.
        /// </summary>
        public TrackingIconEntityViewModel Instance => this;
        public bool Selected { get => _selected; set => SetProperty(ref _selected, value); }
    }

    /// <summary>Picks an asset's tracking icon and its colour; Save returns them.</summary>
    public class TrackingIconViewModel : BaseViewModel, IMvxViewModel<TrackingIconSelection, TrackingIconSelection>
    {
        IMvxCommand _iconSelected, _colourSelected, _done;

        public TrackingIconViewModel()
        {
            // Colours is built first; each icon's lambda reads Colours whenever its colour is
            // asked for.
            Colours = new MvxObservableCollection<TrackingColourEntityViewModel>(AssetIcon.AssetIconColours().Select(c => new TrackingColourEntityViewModel(c.Key)));
            Icons = new MvxObservableCollection<TrackingIconEntityViewModel>(AssetIcon.AssetIcons().Select(i => new TrackingIconEntityViewModel(i.Key, () => Colours.FirstOrDefault(c => c.Selected))));
            // The app bar's Save button runs DoneCommand.
            AddAppBarButton(TalsaTix.Fleet.Common.Enums.AppBarButtonType.Save, TalsaTix.Fleet.Common.Enums.AppBarButtonPosition.Right, 1, DoneCommand);
        }

        /// <summary>
        /// Set by the MvvmCross navigation service to carry the result back to the awaiting
        /// Navigate call.
        /// </summary>
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }
        public override string PageTitle => Resources.TrackingIconTitle;
        public MvxObservableCollection<TrackingIconEntityViewModel> Icons { get; }
        public MvxObservableCollection<TrackingColourEntityViewModel> Colours { get; }
        public TrackingIconEntityViewModel SelectedIcon => Icons.FirstOrDefault(i => i.Selected);

        public void Prepare(TrackingIconSelection current)
        {
            // A null selection or a null field falls back to the default key; if no key matches,
            // nothing is selected.
            foreach (var icon in Icons)
                icon.Selected = icon.Icon == (current?.Icon ?? AssetIcon.DefaultAssetIcon.Key);
            foreach (var colour in Colours)
                colour.Selected = colour.Colour == (current?.Colour ?? AssetIcon.DefaultAssetIconColour.Key);
        }

        public IMvxCommand IconSelectedCommand => _iconSelected ??= new MvxCommand<TrackingIconEntityViewModel>(icon =>
        {
            // Keeps at most one icon selected.
            foreach (var i in Icons)
                i.Selected = i == icon;
            RaisePropertyChanged(nameof(SelectedIcon));
        });

        public IMvxCommand ColourSelectedCommand => _colourSelected ??= new MvxCommand<TrackingColourEntityViewModel>(colour =>
        {
            foreach (var c in Colours)
                c.Selected = c == colour;
            // Every icon draws in the chosen colour, so each is told to redraw through Instance.
            foreach (var icon in Icons)
                icon.RaisePropertyChanged(nameof(TrackingIconEntityViewModel.Instance));
            RaisePropertyChanged(nameof(SelectedIcon));
        });

        /// <summary>
        /// Returns the selected icon and colour, each null when nothing is selected.
        /// </summary>
        public IMvxCommand DoneCommand => _done ??= new MvxAsyncCommand(() =>
            NavigationService.Close(this, new TrackingIconSelection(SelectedIcon?.Icon, Colours.FirstOrDefault(c => c.Selected)?.Colour)));
    }
}
