/*
 * Defines the client side of the fleet server's API as eight area interfaces and implements all of
 * them in FleetService. FleetService turns each call into a relative path, an HTTP verb and an
 * optional body, then hands them to IApiClient. Reads use Get, creates and actions use Post, and
 * replacements use Put. No method adds logic beyond building the path, choosing between create and
 * update, and wrapping arguments in the small request classes of the Requests namespace.
 * DashboardQuery renders itself as a query string that the dashboard methods append to their
 * paths, so its ToString output is part of the URL.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Services.Requests;
using TalsaTix.Fleet.Core.ViewModels.Asset.Maps;
using TalsaTix.Fleet.Data.Equipments.Responses;
using TalsaTix.Fleet.Models;
using TalsaTix.Fleet.WebApi.Shared.Dto.Common;

namespace TalsaTix.Fleet.Core.Services
{
    // One service a server area; each method is one fleet server endpoint (paths relative to the ServerUrl setting).
    public interface IAuthService
    {
        Task<LoginResult> LoginAsync(string userName, string password);
        Task ForgotPasswordAsync(string userName);
        Task<string> GetTermsAsync();
        Task RegisterDeviceAsync(string deviceToken);
        Task<AccountDto> GetAccountAsync();
        Task SaveProfilePictureAsync(byte[] image);
        Task<List<IdNameDto>> GetOrganisationsAsync();
        Task<AccountDto> SelectOrganisationAsync(long organisationId);
    }

    /// <summary>
    /// Callers identify a favourite by its id plus an isDriver flag, because assets and drivers
    /// share id-keyed routes that differ only in their first segment.
    /// </summary>
    public interface IAssetService
    {
        Task<List<FavouriteEntity>> GetFavouritesAsync(bool drivers);
        Task<PositionDto> GetPositionAsync(long favouriteId, bool isDriver);
        Task<List<TrailPointDto>> GetTrailAsync(long favouriteId, bool isDriver);
        Task<FavouriteEntity> FindByBarcodeAsync(string barcode);
        Task<AssetDetailsDto> GetAssetAsync(long assetId);
        Task<AssetDetailsDto> SaveAssetAsync(AssetDetailsDto asset);
        Task<List<AssetTypeResponse>> GetAssetTypesAsync();
        Task<List<string>> GetFuelTypesAsync();
    }

    public interface ITripService
    {
        /// <summary>
        /// skip and take go unchanged into the query string, so the server does the paging; for
        /// example, skip 20 with take 10 asks for the third page of ten.
        /// </summary>
        Task<List<TripDto>> GetTripsAsync(long favouriteId, bool isDriver, int skip, int take);
        Task<List<TripDto>> GetSubTripsAsync(long tripId);
        Task<List<TripEventDto>> GetTripEventsAsync(long tripId);
        Task<List<TrailPointDto>> GetTripPositionsAsync(long tripId);
        Task<TripDto> UpdateTripAsync(long tripId, TripUpdateRequest update);
        Task<List<TripClassification>> GetClassificationsAsync();
        Task<TripEventDto> GetEventAsync(long eventId);
    }

    public interface ITransactionService
    {
        Task<List<TransactionDto>> GetTransactionsAsync(long assetId);
        Task<List<IdNameDto>> GetCostTypesAsync();
        Task<TransactionDto> AddTransactionAsync(TransactionDto transaction);
    }

    public interface IDashboardService
    {
        /// <summary>
        /// Each query is appended to its endpoint path through DashboardQuery.ToString, so one
        /// filter object serves all four graph calls.
        /// </summary>
        Task<List<DashboardGraphEntity>> GetDrivingEventsAsync(DashboardQuery query);
        Task<List<DashboardGraphEntity>> GetDrivingEventDetailsAsync(long eventId, DashboardQuery query);
        Task<List<DashboardAverageTripGraphEntity>> GetAverageTripsAsync(string measure, DashboardQuery query);
        Task<List<DashboardAverageTripGraphEntity>> GetAverageTripDetailsAsync(string measure, DashboardQuery query);
        Task<List<IdNameDto>> GetSitesAsync();
    }

    public interface INotificationService
    {
        Task<List<NotificationDto>> GetNotificationsAsync(int skip, int take);
        Task MarkReadAsync(long notificationId);
        /// <summary>
        /// Takes any number of ids and sends them in one request body, not one call per
        /// notification.
        /// </summary>
        Task DeleteAsync(IEnumerable<long> notificationIds);
    }

    public interface INotificationRuleService
    {
        Task<List<NotificationRuleDto>> GetRulesAsync();
        Task<NotificationRuleDto> SaveRuleAsync(NotificationRuleDto rule);
        Task DeleteRulesAsync(IEnumerable<long> ruleIds);
        Task<List<IdNameDto>> GetEventTypesAsync();
        Task<List<LocationDto>> GetLocationsAsync();
    }

    public interface ISettingsService
    {
        Task<SettingsDto> GetSettingsAsync();
        Task<SettingsDto> SaveSettingsAsync(SettingsDto settings);
        Task<List<CodeNameDto>> GetOptionsAsync(string kind);
    }

    /// <summary>All area services over one <see cref="IApiClient"/>.</summary>
    public class FleetService : IAuthService, IAssetService, ITripService, ITransactionService, IDashboardService, INotificationService, INotificationRuleService, ISettingsService
    {
        /// <summary>
        /// The single transport for every endpoint; FleetService keeps no other state.
        /// </summary>
        readonly IApiClient _api;
        public FleetService(IApiClient api) { _api = api; }

        Task<T> Get<T>(string path) => _api.GetAsync<T>(path);
        /// <summary>
        /// A missing body is replaced by an empty object, so action endpoints such as select or
        /// mark-read still pass a non-null body to SendAsync.
        /// </summary>
        Task<T> Post<T>(string path, object body = null) => _api.SendAsync<T>(HttpMethod.Post, path, body ?? new object());
        Task<T> Put<T>(string path, object body) => _api.SendAsync<T>(HttpMethod.Put, path, body);
        /// <summary>
        /// Picks the route segment for favourites: GetPositionAsync(42, true) builds
        /// api/drivers/42/position, while false gives api/assets/42/position.
        /// </summary>
        static string Kind(bool isDriver) => isDriver ? "drivers" : "assets";

        public Task<LoginResult> LoginAsync(string userName, string password) => Post<LoginResult>("api/auth/login", new LoginRequest { UserName = userName, Password = password });
        public Task ForgotPasswordAsync(string userName) => Post<object>("api/auth/forgot-password", new LoginRequest { UserName = userName });
        public Task<string> GetTermsAsync() => Get<string>("api/auth/terms");
        public Task RegisterDeviceAsync(string deviceToken) => Post<object>("api/account/device-token", new DeviceTokenRequest { Token = deviceToken });
        public Task<AccountDto> GetAccountAsync() => Get<AccountDto>("api/account");
        public Task SaveProfilePictureAsync(byte[] image) => Put<object>("api/account/profile-picture", new ProfilePictureRequest { Image = image });
        public Task<List<IdNameDto>> GetOrganisationsAsync() => Get<List<IdNameDto>>("api/organisations");
        public Task<AccountDto> SelectOrganisationAsync(long organisationId) => Post<AccountDto>($"api/organisations/{organisationId}/select");

        public Task<List<FavouriteEntity>> GetFavouritesAsync(bool drivers) => Get<List<FavouriteEntity>>($"api/{Kind(drivers)}");
        public Task<PositionDto> GetPositionAsync(long favouriteId, bool isDriver) => Get<PositionDto>($"api/{Kind(isDriver)}/{favouriteId}/position");
        public Task<List<TrailPointDto>> GetTrailAsync(long favouriteId, bool isDriver) => Get<List<TrailPointDto>>($"api/{Kind(isDriver)}/{favouriteId}/trail");
        /// <summary>
        /// The barcode is escaped so its characters cannot split the path, e.g. A/1 becomes A%2F1;
        /// a null barcode makes EscapeDataString throw before any request is sent.
        /// </summary>
        public Task<FavouriteEntity> FindByBarcodeAsync(string barcode) => Get<FavouriteEntity>($"api/assets/barcode/{System.Uri.EscapeDataString(barcode)}");
        public Task<AssetDetailsDto> GetAssetAsync(long assetId) => Get<AssetDetailsDto>($"api/assets/{assetId}/details");
        /// <summary>
        /// An Id of 0 marks an asset not yet on the server, and it is POSTed to the collection; any
        /// other id is PUT to that asset's details route.
        /// </summary>
        public Task<AssetDetailsDto> SaveAssetAsync(AssetDetailsDto asset) => asset.Id == 0 ? Post<AssetDetailsDto>("api/assets", asset) : Put<AssetDetailsDto>($"api/assets/{asset.Id}/details", asset);
        public Task<List<AssetTypeResponse>> GetAssetTypesAsync() => Get<List<AssetTypeResponse>>("api/asset-types");
        public Task<List<string>> GetFuelTypesAsync() => Get<List<string>>("api/fuel-types");

        public Task<List<TripDto>> GetTripsAsync(long favouriteId, bool isDriver, int skip, int take) => Get<List<TripDto>>($"api/{Kind(isDriver)}/{favouriteId}/trips?skip={skip}&take={take}");
        public Task<List<TripDto>> GetSubTripsAsync(long tripId) => Get<List<TripDto>>($"api/trips/{tripId}/subtrips");
        public Task<List<TripEventDto>> GetTripEventsAsync(long tripId) => Get<List<TripEventDto>>($"api/trips/{tripId}/events");
        public Task<List<TrailPointDto>> GetTripPositionsAsync(long tripId) => Get<List<TrailPointDto>>($"api/trips/{tripId}/positions");
        /// <summary>
        /// Only the fields of TripUpdateRequest, classification and comments, are sent as the body.
        /// </summary>
        public Task<TripDto> UpdateTripAsync(long tripId, TripUpdateRequest update) => Put<TripDto>($"api/trips/{tripId}", update);
        public Task<List<TripClassification>> GetClassificationsAsync() => Get<List<TripClassification>>("api/trip-classifications");
        public Task<TripEventDto> GetEventAsync(long eventId) => Get<TripEventDto>($"api/events/{eventId}");

        public Task<List<TransactionDto>> GetTransactionsAsync(long assetId) => Get<List<TransactionDto>>($"api/assets/{assetId}/transactions");
        public Task<List<IdNameDto>> GetCostTypesAsync() => Get<List<IdNameDto>>("api/cost-types");
        /// <summary>
        /// The target route takes its asset id from the transaction itself, so AssetId must be set
        /// before calling.
        /// </summary>
        public Task<TransactionDto> AddTransactionAsync(TransactionDto transaction) => Post<TransactionDto>($"api/assets/{transaction.AssetId}/transactions", transaction);

        /// <summary>
        /// Concatenation calls the query's ToString, which already starts with "?", so no separator
        /// is added here; a null query adds nothing and leaves the path bare.
        /// </summary>
        public Task<List<DashboardGraphEntity>> GetDrivingEventsAsync(DashboardQuery query) => Get<List<DashboardGraphEntity>>("api/dashboard/driving-events" + query);
        public Task<List<DashboardGraphEntity>> GetDrivingEventDetailsAsync(long eventId, DashboardQuery query) => Get<List<DashboardGraphEntity>>($"api/dashboard/driving-events/{eventId}{query}");
        /// <summary>
        /// measure is inserted unescaped right after "trip-", so it names the endpoint directly;
        /// the details variant below adds /details before the same query string.
        /// </summary>
        public Task<List<DashboardAverageTripGraphEntity>> GetAverageTripsAsync(string measure, DashboardQuery query) => Get<List<DashboardAverageTripGraphEntity>>($"api/dashboard/trip-{measure}{query}");
        public Task<List<DashboardAverageTripGraphEntity>> GetAverageTripDetailsAsync(string measure, DashboardQuery query) => Get<List<DashboardAverageTripGraphEntity>>($"api/dashboard/trip-{measure}/details{query}");
        public Task<List<IdNameDto>> GetSitesAsync() => Get<List<IdNameDto>>("api/sites");

        public Task<List<NotificationDto>> GetNotificationsAsync(int skip, int take) => Get<List<NotificationDto>>($"api/notifications?skip={skip}&take={take}");
        public Task MarkReadAsync(long notificationId) => Post<object>($"api/notifications/{notificationId}/read");
        /// <summary>
        /// The ids are copied into a list while the call is set up, so a lazy sequence is
        /// enumerated once, before the request starts; a null sequence throws at that point.
        /// </summary>
        public Task DeleteAsync(IEnumerable<long> notificationIds) => Post<object>("api/notifications/delete", new IdsRequest { Ids = new List<long>(notificationIds) });

        public Task<List<NotificationRuleDto>> GetRulesAsync() => Get<List<NotificationRuleDto>>("api/notification-rules");
        /// <summary>
        /// Same create-or-update split as SaveAssetAsync: Id 0 POSTs a new rule, and any other id
        /// PUTs over the existing one.
        /// </summary>
        public Task<NotificationRuleDto> SaveRuleAsync(NotificationRuleDto rule) => rule.Id == 0 ? Post<NotificationRuleDto>("api/notification-rules", rule) : Put<NotificationRuleDto>($"api/notification-rules/{rule.Id}", rule);
        /// <summary>
        /// Batch delete uses POST with an IdsRequest body, not HTTP DELETE, the same as the
        /// notification delete.
        /// </summary>
        public Task DeleteRulesAsync(IEnumerable<long> ruleIds) => Post<object>("api/notification-rules/delete", new IdsRequest { Ids = new List<long>(ruleIds) });
        public Task<List<IdNameDto>> GetEventTypesAsync() => Get<List<IdNameDto>>("api/event-types");
        public Task<List<LocationDto>> GetLocationsAsync() => Get<List<LocationDto>>("api/locations");

        public Task<SettingsDto> GetSettingsAsync() => Get<SettingsDto>("api/settings");
        /// <summary>
        /// The whole settings object is replaced with PUT.
        /// </summary>
        public Task<SettingsDto> SaveSettingsAsync(SettingsDto settings) => Put<SettingsDto>("api/settings", settings);
        /// <summary>Option lists: "countries", "currencies" or "languages".</summary>
        public Task<List<CodeNameDto>> GetOptionsAsync(string kind) => Get<List<CodeNameDto>>($"api/options/{kind}");
    }
}

namespace TalsaTix.Fleet.Core.Services.Requests
{
    /// <summary>
    /// Body of both the login and the forgot-password calls; the latter fills only UserName and
    /// leaves Password null.
    /// </summary>
    public class LoginRequest
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class DeviceTokenRequest
    {
        public string Token { get; set; }
    }

    public class ProfilePictureRequest
    {
        public byte[] Image { get; set; }
    }

    public class IdsRequest
    {
        public List<long> Ids { get; set; }
    }

    public class TripUpdateRequest
    {
        /// <summary>
        /// Nullable, so the update body can carry no classification at all.
        /// </summary>
        public long? ClassificationId { get; set; }
        public string Comments { get; set; }
    }

    /// <summary>The dashboard's filter, written as the query string of its endpoints.</summary>
    public class DashboardQuery
    {
        public DashboardDateRange Range { get; set; }
        public long SiteId { get; set; }
        public DashboardEntityType Entity { get; set; }
        public bool LeastFirst { get; set; }
        public string DayStart { get; set; }
        public string DayEnd { get; set; }

        /// <summary>
        /// range, siteId, entity and leastFirst are always emitted, with enums printed as their
        /// names. leastFirst is lowercased because bool.ToString gives True or False. Example:
        /// SiteId 7, LeastFirst true and DayStart null give
        /// ?range=X&amp;siteId=7&amp;entity=Y&amp;leastFirst=true, where X and Y are the enum
        /// names. The day pair is added only when DayStart is set, and DayEnd must then be set too,
        /// since EscapeDataString throws on null.
        /// </summary>
        public override string ToString() =>
            $"?range={Range}&siteId={SiteId}&entity={Entity}&leastFirst={LeastFirst.ToString().ToLowerInvariant()}" +
            (DayStart == null ? string.Empty : $"&dayStart={System.Uri.EscapeDataString(DayStart)}&dayEnd={System.Uri.EscapeDataString(DayEnd)}");
    }
}
