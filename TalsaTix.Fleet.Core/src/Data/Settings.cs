/*
 * A string-keyed settings store behind IUserSettings. Each property reads and writes the
 * dictionary entry named after itself, using CallerMemberName. The dictionary is loaded once from
 * a JSON file when the instance is built, and every write saves the whole dictionary again. Typed
 * properties parse the stored strings and supply defaults when an entry is missing. Lists are
 * stored comma-joined, and the access token passes through the data-security provider whenever one
 * resolves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using MvvmCross;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Common.ext;
using TalsaTix.Fleet.Utilities.Constants;
using TalsaTix.Fleet.Utilities.Platform.DataSecurity;

namespace TalsaTix.Fleet.Data.Settings
{
    public interface IUserSettings
    {
        string ServerUrl { get; set; }
        string AccessToken { get; set; }
        bool IsLoggedIn { get; }
        string UserName { get; set; }
        string DeviceToken { get; set; }
        bool HasLoadedFirstData { get; set; }
        bool Clustering { get; set; }
        int MapViewType { get; set; }
        bool ShowUserLocation { get; set; }
        List<AssetsLabelsOptions> AssetLabels { get; set; }
        string LanguageCode { get; set; }
        string CountryCode { get; set; }
        string CurrencyCode { get; set; }
        FleetEnum.MeasurementUnit MeasurementUnit { get; set; }
        FleetEnum.ConsumptionUnit ConsumptionUnit { get; set; }
        string DisplayFormat { get; set; }
        int MapRefreshRateSeconds { get; set; }
        bool DisplayTimezone { get; set; }
        long OrganisationId { get; set; }
        DashboardDateRange DashboardDateRange { get; set; }
        long DashboardSiteId { get; set; }
        List<long> SelectedAssetIds { get; set; }
        List<long> SelectedDriverIds { get; set; }
        List<long> SelectedSiteIds { get; set; }
        List<long> SelectedEventIds { get; set; }
        void Clear();
    }

    /// <summary>User settings kept as strings; saved to the file named by TALSATIX_SETTINGS_FILE when set. The access token is stored encrypted.</summary>
    public class UserSettings : IUserSettings
    {
        /// <summary>
        /// Maps property names to string values. A stored null counts as missing when read.
        /// </summary>
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        /// <summary>
        /// Read once per instance. A null or empty value keeps the settings in memory only.
        /// </summary>
        readonly string _file = Environment.GetEnvironmentVariable("TALSATIX_SETTINGS_FILE");

        public UserSettings()
        {
            // Malformed JSON throws from the constructor. A file holding JSON null keeps the empty
            // dictionary.
            if (!string.IsNullOrEmpty(_file) && File.Exists(_file))
                _values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_file)) ?? _values;
        }

        /// <summary>
        /// The key defaults to the calling property's name; for example, the ServerUrl getter reads
        /// the "ServerUrl" entry.
        /// </summary>
        string Get(string fallback = null, [CallerMemberName] string key = null) => _values.TryGetValue(key, out var v) && v != null ? v : fallback;

        void Put(object value, [CallerMemberName] string key = null)
        {
            // Enumerables other than strings are joined with commas, so [3, 5] is stored as "3,5"
            // and an empty list as "". Other values are stored through ToString, and null is
            // stored as null.
            _values[key] = value is System.Collections.IEnumerable list && !(value is string)
                ? string.Join(",", list.Cast<object>())
                : value?.ToString();
            // Every write rewrites the entire file, not just the changed key.
            if (!string.IsNullOrEmpty(_file))
                File.WriteAllText(_file, JsonSerializer.Serialize(_values));
        }

        /// <summary>
        /// A missing key reads as "", which splits into an empty list. Empty segments are dropped,
        /// and an entry that fails to parse throws.
        /// </summary>
        List<T> GetList<T>(Func<string, T> parse, [CallerMemberName] string key = null) =>
            Get(string.Empty, key).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(parse).ToList();

        /// <summary>
        /// This is null when no IoC container exists or no provider is registered. The token is
        /// then stored and read as plain text.
        /// </summary>
        static IDataSecurityProvider Security => Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<IDataSecurityProvider>(out var s) ? s : null;

        public string ServerUrl { get => Get(ApiConstants.DefaultServerUrl); set => Put(value.NullIfBlank()?.TrimEnd('/')); }
        public string AccessToken
        {
            // If decryption yields null, the raw stored text is returned instead.
            get { var t = Get(); return t == null ? null : Security?.DecryptText(t) ?? t; }
            set => Put(value == null ? null : Security?.EncryptText(value) ?? value);
        }
        public bool IsLoggedIn => !string.IsNullOrEmpty(AccessToken);
        public string UserName { get => Get(); set => Put(value); }
        public string DeviceToken { get => Get(string.Empty); set => Put(value); }
        /// <summary>
        /// Bools are stored as bool.ToString ("True"/"False"). A missing entry reads as false,
        /// except for Clustering, which defaults to true.
        /// </summary>
        public bool HasLoadedFirstData { get => Get() == bool.TrueString; set => Put(value); }
        public bool Clustering { get => Get(bool.TrueString) == bool.TrueString; set => Put(value); }
        /// <summary>
        /// int.Parse throws if the stored text is not a number.
        /// </summary>
        public int MapViewType { get => int.Parse(Get("0")); set => Put(value); }
        public bool ShowUserLocation { get => Get() == bool.TrueString; set => Put(value); }
        public List<AssetsLabelsOptions> AssetLabels { get => GetList(Enum.Parse<AssetsLabelsOptions>); set => Put(value); }
        public string LanguageCode { get => Get("en"); set => Put(value); }
        public string CountryCode { get => Get("GB"); set => Put(value); }
        public string CurrencyCode { get => Get("GBP"); set => Put(value); }
        /// <summary>
        /// Put stores the enum member's name, so Enum.Parse reads it back by name. An unknown name
        /// throws.
        /// </summary>
        public FleetEnum.MeasurementUnit MeasurementUnit { get => Enum.Parse<FleetEnum.MeasurementUnit>(Get("Metric")); set => Put(value); }
        public FleetEnum.ConsumptionUnit ConsumptionUnit { get => Enum.Parse<FleetEnum.ConsumptionUnit>(Get("LitresPer100Km")); set => Put(value); }
        public string DisplayFormat { get => Get("en-GB"); set => Put(value); }
        public int MapRefreshRateSeconds { get => int.Parse(Get("30")); set => Put(value); }
        public bool DisplayTimezone { get => Get() == bool.TrueString; set => Put(value); }
        public long OrganisationId { get => long.Parse(Get("0")); set => Put(value); }
        public DashboardDateRange DashboardDateRange { get => Enum.Parse<DashboardDateRange>(Get("Last7Days")); set => Put(value); }
        public long DashboardSiteId { get => long.Parse(Get("0")); set => Put(value); }
        public List<long> SelectedAssetIds { get => GetList(long.Parse); set => Put(value); }
        public List<long> SelectedDriverIds { get => GetList(long.Parse); set => Put(value); }
        public List<long> SelectedSiteIds { get => GetList(long.Parse); set => Put(value); }
        public List<long> SelectedEventIds { get => GetList(long.Parse); set => Put(value); }

        /// <summary>Forgets the signed-in user's data, keeping the server and device settings.</summary>
        public void Clear()
        {
            // These three entries survive a sign-out.
            var keep = new[] { nameof(ServerUrl), nameof(DeviceToken), nameof(UserName) };
            // The keys are copied with ToList first, because a dictionary cannot be changed while
            // it is being enumerated.
            foreach (var key in _values.Keys.Except(keep).ToList())
                _values.Remove(key);
            // Removing keys alone does not touch the file. This Put saves it, so the removals
            // persist, and the null token makes IsLoggedIn false.
            Put(null, nameof(AccessToken));
        }
    }
}

namespace TalsaTix.Fleet.Data.Common.Enums
{
    /// <summary>How a trip position is drawn on the map.</summary>
    public enum MapTripOption
    {
        Position, TripStart, TripEnd, TripStopRoadstateOff, TripStopRoadstateOn, EngineOffIgnitionStop, EngineOnIgnitionOff, CustomColour
    }
}

namespace TalsaTix.Fleet.Data.Equipments.Responses
{
    /// <summary>An asset type the server offers when creating an asset.</summary>
    public class AssetTypeResponse
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public string DefaultIcon { get; set; }
    }
}
