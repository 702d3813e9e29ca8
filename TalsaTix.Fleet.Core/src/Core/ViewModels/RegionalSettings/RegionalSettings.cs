/*
 * Lets the user view and change their profile picture and regional preferences, and formats money
 * and numbers for the chosen display format. DisplayFormat holds a fixed table of four formats and
 * turns invariant-culture numbers into each format's separators, while Money reads the user's
 * currency and format from IUserSettings on every call. RegionalAndProfileSettingsViewModel shows
 * the current values and opens one SettingPickerViewModel subclass per setting. It reloads all its
 * properties when a picker publishes a Settings DataChangedMessage. Each picker writes its value
 * into the local IUserSettings, sends the whole settings set to the server through the static
 * SaveAsync unless it opts out, and then publishes that message; Apply goes the other way, merging
 * the server's copy into the local settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Messenger;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.ViewModels.Common;
using TalsaTix.Fleet.Data.Settings;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities.Constants;
using TalsaTix.Fleet.Utilities.Platform.PictureChooser;
using TalsaTix.Fleet.WebApi.Shared.Dto.Common;

namespace TalsaTix.Fleet.Core.ViewModels.RegionalSettings
{
    /// <summary>How dates, times and numbers are written.</summary>
    public class DisplayFormat
    {
        /// <summary>
        /// Index 0 (en-GB) is what Find returns for an unknown or null code, so the first entry
        /// acts as the default format.
        /// </summary>
        public static readonly DisplayFormat[] All =
        {
            new DisplayFormat("en-GB", "English (United Kingdom)", "dd/MM/yyyy", "HH:mm", ".", ","),
            new DisplayFormat("en-US", "English (United States)", "M/d/yyyy", "h:mm tt", ".", ","),
            new DisplayFormat("de-DE", "Deutsch (Deutschland)", "dd.MM.yyyy", "HH:mm", ",", "."),
            new DisplayFormat("fr-FR", "Français (France)", "dd/MM/yyyy", "HH:mm", ",", " ")
        };

        /// <summary>
        /// A currency code missing here is shown as its code plus a space; see CurrencySymbol.
        /// </summary>
        static readonly Dictionary<string, string> Symbols = new Dictionary<string, string> { ["GBP"] = "£", ["EUR"] = "€", ["USD"] = "$", ["ZAR"] = "R", ["AUD"] = "A$" };

        public DisplayFormat(string code, string name, string date, string time, string decimalSeparator, string groupSeparator)
        {
            Code = code;
            Name = name;
            ShortDatePattern = date;
            ShortTimePattern = time;
            DecimalSeparator = decimalSeparator;
            GroupSeparator = groupSeparator;
        }

        public string Code { get; }
        public string Name { get; }
        public string ShortDatePattern { get; }
        public string ShortTimePattern { get; }
        public string DecimalSeparator { get; }
        public string GroupSeparator { get; }
        public string PositiveNumberPattern => Number(1234.56m);

        /// <summary>
        /// Formats with the invariant culture ("1,234.56" for 1234.56), moves its commas onto a
        /// placeholder character so the decimal-point replacement cannot touch them, then swaps in
        /// this format's separators: de-DE gives "1.234,56" and fr-FR gives "1 234,56". The pattern
        /// always writes two decimals.
        /// </summary>
        public string Number(decimal value) => value.ToString("#,0.00", CultureInfo.InvariantCulture).Replace(",", "\u0001").Replace(".", DecimalSeparator).Replace("\u0001", GroupSeparator);
        /// <summary>
        /// Matches the code exactly and case-sensitively; no match, including a null code, yields
        /// All[0].
        /// </summary>
        public static DisplayFormat Find(string code) => All.FirstOrDefault(f => f.Code == code) ?? All[0];
        /// <summary>
        /// A known code maps to its symbol ("EUR" gives "€"), and any other code is written as text
        /// with a trailing space ("JPY" gives "JPY "). A null code gives a single space.
        /// </summary>
        public static string CurrencySymbol(string code) => code != null && Symbols.TryGetValue(code, out var s) ? s : code + " ";

        /// <summary>An amount in the user's currency and number format.</summary>
        public static string Money(decimal amount)
        {
            // Resolved on each call, so a change of currency or format applies to the next amount
            // formatted; for example, "EUR" with "de-DE" turns 1234.56 into "€1.234,56".
            var settings = Mvx.IoCProvider.Resolve<IUserSettings>();
            return CurrencySymbol(settings.CurrencyCode) + Find(settings.DisplayFormat).Number(amount);
        }
    }

    /// <summary>The user's profile (picture) and regional settings; each choice opens its list and is saved to the server.</summary>
    public class RegionalAndProfileSettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Which of the two tabs is showing; it starts on personal details.
        /// </summary>
        bool _isPersonalDetailsSelected = true;
        List<CodeNameDto> _countries = new List<CodeNameDto>(), _languages = new List<CodeNameDto>(), _currencies = new List<CodeNameDto>();
        /// <summary>
        /// Kept in a field because MvvmCross messenger subscriptions are held weakly by default and
        /// end when their token is garbage collected.
        /// </summary>
        readonly MvxSubscriptionToken _changes;
        /// <summary>
        /// Each command is created on first read and then cached, so bindings always get the same
        /// instance.
        /// </summary>
        IMvxCommand _personal, _regional, _country, _language, _currency, _measurement, _consumption, _refreshRate, _server, _format, _timezone, _picture;

        public RegionalAndProfileSettingsViewModel()
        {
            // Pickers publish the Settings area after changing a value, so returning from any
            // picker refreshes every bound property here; messages for other areas are ignored.
            _changes = Messenger.Subscribe<DataChangedMessage>(m => { if (m.Area == DataChangedMessage.Settings) RaiseAllPropertiesChanged(); });
        }

        public override string PageTitle => Resources.RegionalSettingsTitle;
        public bool IsPersonalDetailsSelected { get => _isPersonalDetailsSelected; set => SetProperty(ref _isPersonalDetailsSelected, value); }
        public string PersonalDetailsLabel => Resources.PersonalDetails;
        public string RegionalSettingsLabel => Resources.RegionalSettings;
        public IMvxCommand PersonalDetailsCommand => _personal ??= new MvxCommand(() => IsPersonalDetailsSelected = true);
        public IMvxCommand RegionalSettingsCommand => _regional ??= new MvxCommand(() => IsPersonalDetailsSelected = false);

        public string UserName => Settings.UserName;
        public string FullName => SharedContext.Account?.FullName;
        public string OrganisationName => SharedContext.Account?.OrganisationName;
        public byte[] ProfileImageData => SharedContext.ProfileImageData;
        public IMvxCommand ChangePictureCommand => _picture ??= new MvxAsyncCommand(async () =>
        {
            var image = await Get<IPictureChooser>().ChoosePictureFromLibraryAsync(this);
            // The conditions run in order and short-circuit. An empty or cancelled pick, a session
            // that cannot write, or a server save that RunAsync reports as failed each leave the
            // local picture unchanged.
            if (image?.Length > 0 && EnsureCanWrite() && await RunAsync(() => Get<IAuthService>().SaveProfilePictureAsync(image)))
            {
                // Stored locally only after the server accepted the image, then the binding is
                // told to reload it.
                SharedContext.ProfileImageData = image;
                await RaisePropertyChanged(nameof(ProfileImageData));
            }
        });

        /// <summary>
        /// Looks the code up in a list that Initialize loads. Until then, or for a code the list
        /// lacks, the code itself is used as the name.
        /// </summary>
        static CodeNameDto Named(List<CodeNameDto> list, string code) => list.FirstOrDefault(c => c.Code == code) ?? new CodeNameDto { Code = code, Name = code };
        public CodeNameDto Country => Named(_countries, Settings.CountryCode);
        public CodeNameDto Language => Named(_languages, Settings.LanguageCode);
        public CodeNameDto Currency => Named(_currencies, Settings.CurrencyCode);
        /// <summary>
        /// Built fresh on each read from the current settings, so unlike Country or Language it
        /// needs no server list.
        /// </summary>
        public CodeNameDto MeasurementUnitType => new CodeNameDto { Code = Settings.MeasurementUnit.ToString(), Name = MeasurementUnitTypeViewModel.Title(Settings.MeasurementUnit) };
        public CodeNameDto ConsumptionUnitType => new CodeNameDto { Code = Settings.ConsumptionUnit.ToString(), Name = ConsumptionUnitTypeViewModel.Title(Settings.ConsumptionUnit) };
        public string MapRefreshRate => MapRefreshRatesViewModel.Title(Settings.MapRefreshRateSeconds);
        public string ServerName => Settings.ServerUrl;
        public bool IsServerListVisible => true;
        public DisplayFormat DisplayFormat => DisplayFormat.Find(Settings.DisplayFormat);
        public string DateFormatLabel => Resources.DateFormat;
        public string TimeFormatLabel => Resources.TimeFormat;
        public string NumberFormatLabel => Resources.NumberFormat;
        public string DisplayTimezoneAbbreviationsLabel => Resources.DisplayTimezone;
        public bool DisplayTimezone => Settings.DisplayTimezone;

        public IMvxCommand CountryCommand => _country ??= Open<CountryViewModel>();
        public IMvxCommand LanguageCommand => _language ??= Open<LanguageSelectionViewModel>();
        public IMvxCommand CurrencyCommand => _currency ??= Open<ChangeCurrencyViewModel>();
        public IMvxCommand MeasurementTypeCommand => _measurement ??= Open<MeasurementUnitTypeViewModel>();
        public IMvxCommand ConsumptionTypeCommand => _consumption ??= Open<ConsumptionUnitTypeViewModel>();
        public IMvxCommand MapRefreshRateCommand => _refreshRate ??= Open<MapRefreshRatesViewModel>();
        public IMvxCommand ServerCommand => _server ??= Open<ServersViewModel>();
        public IMvxCommand DisplayFormatCommand => _format ??= Open<DisplayFormatViewModel>();
        public IMvxCommand DisplayTimezoneCommand => _timezone ??= new MvxAsyncCommand(async () =>
        {
            // The local value flips and the view updates before the server call, so the toggle
            // shows its new state without waiting for the save.
            Settings.DisplayTimezone = !Settings.DisplayTimezone;
            await RaisePropertyChanged(nameof(DisplayTimezone));
            await RunAsync(() => SaveAsync(Settings));
        });

        /// <summary>
        /// Each picker type gets its own navigation command. The picker saves and publishes on its
        /// own, and the subscription in the constructor picks that up.
        /// </summary>
        IMvxCommand Open<T>() where T : SettingPickerViewModel => new MvxAsyncCommand(() => NavigationService.Navigate<T>());

        public override Task Initialize() => RunAsync(async () =>
        {
            var options = Get<ISettingsService>();
            // A null reply keeps the previous list, which is empty at first, so Country, Language
            // and Currency then show their bare codes.
            _countries = await options.GetOptionsAsync("countries") ?? _countries;
            _languages = await options.GetOptionsAsync("languages") ?? _languages;
            _currencies = await options.GetOptionsAsync("currencies") ?? _currencies;
            // Raises every property once after all three lists are loaded, so the named values
            // refresh together.
            await RaiseAllPropertiesChanged();
        });

        /// <summary>Takes the server's copy of the user's settings into the local settings.</summary>
        public static void Apply(IUserSettings settings, SettingsDto dto)
        {
            // Without a server copy, the local settings stay as they are.
            if (dto == null)
                return;
            // Text settings that the server sends as null keep their local values.
            settings.LanguageCode = dto.LanguageCode ?? settings.LanguageCode;
            settings.CountryCode = dto.CountryCode ?? settings.CountryCode;
            settings.CurrencyCode = dto.CurrencyCode ?? settings.CurrencyCode;
            // The two unit settings and the timezone flag are taken as sent, with no fallback.
            settings.MeasurementUnit = dto.MeasurementUnit;
            settings.ConsumptionUnit = dto.ConsumptionUnit;
            settings.DisplayFormat = dto.DisplayFormat ?? settings.DisplayFormat;
            // Only a positive rate replaces the local one; for example, 0 from the server keeps a
            // local 30.
            settings.MapRefreshRateSeconds = dto.MapRefreshRateSeconds > 0 ? dto.MapRefreshRateSeconds : settings.MapRefreshRateSeconds;
            settings.DisplayTimezone = dto.DisplayTimezone;
        }

        /// <summary>Saves the local settings to the user's settings on the server.</summary>
        public static Task SaveAsync(IUserSettings s) => Mvx.IoCProvider.Resolve<ISettingsService>().SaveSettingsAsync(new SettingsDto
        {
            LanguageCode = s.LanguageCode, CountryCode = s.CountryCode, CurrencyCode = s.CurrencyCode, MeasurementUnit = s.MeasurementUnit,
            ConsumptionUnit = s.ConsumptionUnit, DisplayFormat = s.DisplayFormat, MapRefreshRateSeconds = s.MapRefreshRateSeconds, DisplayTimezone = s.DisplayTimezone
        });
    }

    /// <summary>A list of one setting's values: picking one sets it (and saves the settings on the server) and goes back.</summary>
    public abstract class SettingPickerViewModel : SelectionListViewModel<SelectableItem>
    {
        /// <summary>
        /// One value per setting, which ApplyAsync reads as the first selected item.
        /// </summary>
        protected override bool SingleChoice => true;
        /// <summary>
        /// A subclass whose setting lives only on the device overrides this to skip the server
        /// save.
        /// </summary>
        protected virtual bool SavedOnServer => true;
        protected abstract IEnumerable<SelectableItem> Values();
        protected abstract void Apply(IUserSettings settings, SelectableItem item);
        /// <summary>
        /// The values are built in memory, so a refresh just rebuilds them; OptionPickerViewModel
        /// overrides this to load them from the server.
        /// </summary>
        protected override Task<IEnumerable<SelectableItem>> FetchAsync(bool refresh) => Task.FromResult(Values());

        protected override async Task ApplyAsync(IReadOnlyList<SelectableItem> selected)
        {
            // The order matters. The local setting changes first so that SaveAsync sends the new
            // value, and the Settings message goes out last so listeners read the updated
            // settings.
            Apply(Settings, selected[0]);
            if (SavedOnServer)
                await RunAsync(() => RegionalAndProfileSettingsViewModel.SaveAsync(Settings));
            Publish(DataChangedMessage.Settings);
        }
    }

    /// <summary>A setting whose values come from one of the server's option lists ("countries", "languages", "currencies").</summary>
    public abstract class OptionPickerViewModel : SettingPickerViewModel
    {
        /// <summary>
        /// _kind names the server option list to load, such as "languages", and _title is the page
        /// title.
        /// </summary>
        readonly string _kind, _title;
        /// <summary>
        /// _get and _set read and write the one IUserSettings property this picker edits, so a
        /// subclass only supplies the kind, the title and these two lambdas.
        /// </summary>
        readonly Func<IUserSettings, string> _get;
        readonly Action<IUserSettings, string> _set;
        List<CodeNameDto> _options = new List<CodeNameDto>();

        protected OptionPickerViewModel(string kind, string title, Func<IUserSettings, string> get, Action<IUserSettings, string> set)
        {
            _kind = kind;
            _title = title;
            _get = get;
            _set = set;
        }

        public override string PageTitle => _title;
        protected override void Apply(IUserSettings settings, SelectableItem item) => _set(settings, item.Code);
        /// <summary>
        /// Ticks the option whose code equals the current setting, compared exactly.
        /// </summary>
        protected override IEnumerable<SelectableItem> Values() => _options.Select(o => new SelectableItem { Code = o.Code, Name = o.Name, Value = o, IsSelected = o.Code == _get(Settings) });

        protected override async Task<IEnumerable<SelectableItem>> FetchAsync(bool refresh)
        {
            // A null reply keeps the options from the last load, so a failed refresh does not
            // empty the list.
            _options = await Get<ISettingsService>().GetOptionsAsync(_kind) ?? _options;
            return Values();
        }
    }

    public class LanguageSelectionViewModel : OptionPickerViewModel
    {
        public LanguageSelectionViewModel() : base("languages", Resources.Language, s => s.LanguageCode, (s, v) => s.LanguageCode = v) { }
    }

    public class MeasurementUnitTypeViewModel : SettingPickerViewModel
    {
        /// <summary>
        /// Any unit other than Metric is titled Imperial.
        /// </summary>
        public static string Title(FleetEnum.MeasurementUnit unit) => unit == FleetEnum.MeasurementUnit.Metric ? Resources.Metric : Resources.Imperial;
        public override string PageTitle => Resources.MeasurementUnits;
        /// <summary>
        /// Lists every value of the enum and ticks the current unit.
        /// </summary>
        protected override IEnumerable<SelectableItem> Values() => Options(Enum.GetValues<FleetEnum.MeasurementUnit>(), Title, u => u == Settings.MeasurementUnit);
        protected override void Apply(IUserSettings settings, SelectableItem item) => settings.MeasurementUnit = (FleetEnum.MeasurementUnit)item.Value;
    }

    public class ConsumptionUnitTypeViewModel : SettingPickerViewModel
    {
        /// <summary>
        /// The two named units get their own titles; any other value is titled litres per 100 km.
        /// </summary>
        public static string Title(FleetEnum.ConsumptionUnit unit) => unit switch
        {
            FleetEnum.ConsumptionUnit.KmPerLitre => Resources.KmPerLitre,
            FleetEnum.ConsumptionUnit.MilesPerGallon => Resources.MilesPerGallon,
            _ => Resources.LitresPer100Km
        };
        public override string PageTitle => Resources.ConsumptionUnits;
        protected override IEnumerable<SelectableItem> Values() => Options(Enum.GetValues<FleetEnum.ConsumptionUnit>(), Title, u => u == Settings.ConsumptionUnit);
        protected override void Apply(IUserSettings settings, SelectableItem item) => settings.ConsumptionUnit = (FleetEnum.ConsumptionUnit)item.Value;
    }

    public class DisplayFormatViewModel : SettingPickerViewModel
    {
        public override string PageTitle => Resources.DisplayFormat;
        /// <summary>
        /// Each format is shown with its patterns, as in "English (United States) (M/d/yyyy h:mm
        /// tt)". The item's Value is the DisplayFormat itself, and only its Code is stored.
        /// </summary>
        protected override IEnumerable<SelectableItem> Values() => Options(DisplayFormat.All, f => $"{f.Name} ({f.ShortDatePattern} {f.ShortTimePattern})", f => f.Code == Settings.DisplayFormat);
        protected override void Apply(IUserSettings settings, SelectableItem item) => settings.DisplayFormat = ((DisplayFormat)item.Value).Code;
    }

    public class MapRefreshRatesViewModel : SettingPickerViewModel
    {
        /// <summary>
        /// These are the only rates offered; if the current rate is not among them, no row is
        /// ticked.
        /// </summary>
        static readonly int[] Seconds = { 10, 30, 60, 120, 300 };
        /// <summary>
        /// A rate under a minute is shown in seconds and exactly 60 gets the single-minute text.
        /// Longer rates show whole minutes by integer division: 120 gives 2, 300 gives 5, and 90
        /// would give 1.
        /// </summary>
        public static string Title(int seconds) => seconds < 60 ? string.Format(Resources.EverySeconds, seconds)
            : seconds == 60 ? Resources.EveryMinute : string.Format(Resources.EveryMinutes, seconds / 60);
        public override string PageTitle => Resources.MapRefreshRate;
        protected override IEnumerable<SelectableItem> Values() => Options(Seconds, Title, s => s == Settings.MapRefreshRateSeconds);
        protected override void Apply(IUserSettings settings, SelectableItem item) => settings.MapRefreshRateSeconds = (int)item.Value;
    }

    /// <summary>The fleet server the app talks to (a local setting).</summary>
    public class ServersViewModel : SettingPickerViewModel
    {
        public override string PageTitle => Resources.Server;
        /// <summary>
        /// The server address is kept on the device only.
        /// </summary>
        protected override bool SavedOnServer => false;
        /// <summary>
        /// Offers the current address and the default one; Distinct leaves a single row when the
        /// two are the same.
        /// </summary>
        protected override IEnumerable<SelectableItem> Values() => Options(new[] { Settings.ServerUrl, ApiConstants.DefaultServerUrl }.Distinct(), u => u, u => u == Settings.ServerUrl);
        protected override void Apply(IUserSettings settings, SelectableItem item) => settings.ServerUrl = (string)item.Value;
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Common
{
    using TalsaTix.Fleet.Core.ViewModels.RegionalSettings;

    /// <summary>
    /// Edits CountryCode from the server's "countries" list.
    /// </summary>
    public class CountryViewModel : OptionPickerViewModel
    {
        public CountryViewModel() : base("countries", Resources.Country, s => s.CountryCode, (s, v) => s.CountryCode = v) { }
    }

    public class ChangeCurrencyViewModel : OptionPickerViewModel
    {
        public ChangeCurrencyViewModel() : base("currencies", Resources.Currency, s => s.CurrencyCode, (s, v) => s.CurrencyCode = v) { }
    }
}
