/*
 * Data classes with public get/set properties and no behaviour of their own. List and dictionary
 * properties start as empty collections, so none is null on a new object. Nullable value types
 * such as long?, double? and DateTimeOffset? hold values that may be absent. SubscriptionState,
 * ServerSideEventType, DaysOfTheWeek, IdNameDto and ModelZonedDateTime come from the imported
 * namespaces.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Fleet.WebApi.Shared.Dto.Common;
using TalsaTix.Mobile.Core.WebApi.Shared.Models.Helpers;
using static TalsaTix.Mobile.Core.WebApi.Shared.Enums.CoreEnums;

namespace TalsaTix.Fleet.Common.Models
{
    // The fleet server's data as its JSON carries it.
    public class AccountDto
    {
        public string UserName { get; set; }
        public string FullName { get; set; }
        public long OrganisationId { get; set; }
        public string OrganisationName { get; set; }
        /// <summary>
        /// Starts empty, so the list is not null unless something assigns null.
        /// </summary>
        public List<string> Permissions { get; set; } = new List<string>();
        public SubscriptionState SubscriptionState { get; set; }
        public int TrialDaysLeft { get; set; }
        public bool IsLight { get; set; }
        /// <summary>
        /// Raw image bytes; null unless set.
        /// </summary>
        public byte[] ProfileImage { get; set; }
        public int UnreadNotifications { get; set; }
    }

    /// <summary>
    /// Pairs the token string with the account it belongs to.
    /// </summary>
    public class LoginResult
    {
        public string Token { get; set; }
        public AccountDto Account { get; set; }
    }

    public class PositionDto
    {
        public long FavouriteId { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Speed { get; set; }
        public double MaxSpeed { get; set; }
        public int Heading { get; set; }
        /// <summary>
        /// Nullable, unlike the required Timestamp of TrailPointDto.
        /// </summary>
        public DateTimeOffset? Timestamp { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// Kept as strings; nothing here maps them to MovingStatus or any other enum.
        /// </summary>
        public string MovementStatus { get; set; }
        public string IgnitionStatus { get; set; }
        public bool IsMbsPosition { get; set; }
    }

    public class TripDto
    {
        public long Id { get; set; }
        public long FavouriteId { get; set; }
        public bool IsDriver { get; set; }
        /// <summary>
        /// Nullable: a trip may carry no parent trip id.
        /// </summary>
        public long? ParentTripId { get; set; }
        public DateTimeOffset StartTime { get; set; }
        /// <summary>
        /// EndTime is nullable while StartTime is not, so only the end can be missing.
        /// </summary>
        public DateTimeOffset? EndTime { get; set; }
        public string StartAddress { get; set; }
        public string EndAddress { get; set; }
        /// <summary>
        /// Each start and end coordinate is nullable on its own.
        /// </summary>
        public double? StartLatitude { get; set; }
        public double? StartLongitude { get; set; }
        public double? EndLatitude { get; set; }
        public double? EndLongitude { get; set; }
        public double DistanceKm { get; set; }
        public double MaxSpeed { get; set; }
        public double Odometer { get; set; }
        /// <summary>
        /// FuelConsumption and TargetFuelConsumption are optional doubles; this class does no unit
        /// conversion.
        /// </summary>
        public double? FuelConsumption { get; set; }
        public double? TargetFuelConsumption { get; set; }
        public string AssociatedName { get; set; }
        public long? ClassificationId { get; set; }
        public string ClassificationName { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// NumberOfSubTrips and NumberOfEvents are plain counts, 0 by default.
        /// </summary>
        public int NumberOfSubTrips { get; set; }
        public int NumberOfEvents { get; set; }
    }

    public class TripEventDto
    {
        public long Id { get; set; }
        public long TripId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Time is a non-nullable DateTimeOffset, so it holds DateTimeOffset.MinValue when unset.
        /// </summary>
        public DateTimeOffset Time { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Address { get; set; }
        public string DriverName { get; set; }
        public string Value { get; set; }
        public string VideoUrl { get; set; }
        public string ImageUrl { get; set; }
        public string CompanyLogoUrl { get; set; }
    }

    public class TrailPointDto
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public double Speed { get; set; }
        public int Heading { get; set; }
        public string Address { get; set; }
    }

    public class TransactionDto
    {
        public long Id { get; set; }
        public long AssetId { get; set; }
        public bool IsFuel { get; set; }
        public DateTimeOffset Date { get; set; }
        public long? CostTypeId { get; set; }
        public string TypeName { get; set; }
        /// <summary>
        /// decimal keeps the amount exact in base 10, while Volume and Odometer are doubles.
        /// </summary>
        public decimal Amount { get; set; }
        public double? Volume { get; set; }
        public bool VolumeInGallons { get; set; }
        public double? Odometer { get; set; }
        public string Location { get; set; }
        public string Comments { get; set; }
    }

    /// <summary>
    /// Holds two int values per category, both 0 by default.
    /// </summary>
    public class DashboardGraphEntity
    {
        public long Id { get; set; }
        public string Category { get; set; }
        public int Value1 { get; set; }
        public int Value2 { get; set; }
    }

    public class DashboardAverageTripGraphEntity
    {
        public long Id { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// TotalValue and AverageValue are stored separately; this class does not derive one from
        /// the other.
        /// </summary>
        public double TotalValue { get; set; }
        public double AverageValue { get; set; }
        public string DateLabelText { get; set; }
        /// <summary>
        /// DayStart and DayEnd use ModelZonedDateTime rather than DateTimeOffset.
        /// </summary>
        public ModelZonedDateTime DayStart { get; set; }
        public ModelZonedDateTime DayEnd { get; set; }
    }

    public class NotificationDto
    {
        public long Id { get; set; }
        public long EventId { get; set; }
        public long EventTypeId { get; set; }
        public string EventName { get; set; }
        public DateTimeOffset EventTime { get; set; }
        public string EventValue { get; set; }
        public string Address { get; set; }
        public string PrimaryName { get; set; }
        public string SecondaryName { get; set; }
        public string OrgName { get; set; }
        public string ImageUrl { get; set; }
        public string AssetTypeImage { get; set; }
        /// <summary>
        /// IsRead is false on a newly built object.
        /// </summary>
        public bool IsRead { get; set; }
        /// <summary>
        /// FavouriteId and the coordinates are nullable, so a notification can lack them.
        /// </summary>
        public long? FavouriteId { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }

    public class NotificationRuleDto
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Recipient { get; set; }
        /// <summary>
        /// AssetIds, DriverIds, EventIds and Days start empty, not null.
        /// </summary>
        public List<long> AssetIds { get; set; } = new List<long>();
        public List<long> DriverIds { get; set; } = new List<long>();
        public List<long> EventIds { get; set; } = new List<long>();
        /// <summary>
        /// Maps each ServerSideEventType to a list of location ids. It starts empty, and a type
        /// with no entry is absent rather than mapped to an empty list.
        /// </summary>
        public Dictionary<ServerSideEventType, List<long>> LocationIds { get; set; } = new Dictionary<ServerSideEventType, List<long>>();
        public int? DurationAtLocationMinutes { get; set; }
        public bool MovementBetween { get; set; }
        /// <summary>
        /// FromTime and ToTime are optional, and either can be null on its own.
        /// </summary>
        public TimeSpan? FromTime { get; set; }
        public TimeSpan? ToTime { get; set; }
        public List<DaysOfTheWeek> Days { get; set; } = new List<DaysOfTheWeek>();
    }

    /// <summary>
    /// Adds coordinates to the members it inherits from IdNameDto.
    /// </summary>
    public class LocationDto : IdNameDto
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class SettingsDto
    {
        public string LanguageCode { get; set; }
        public string CountryCode { get; set; }
        public string CurrencyCode { get; set; }
        /// <summary>
        /// Both unit enums come from FleetEnum; when unset they default to their first members,
        /// Metric and LitresPer100Km.
        /// </summary>
        public FleetEnum.MeasurementUnit MeasurementUnit { get; set; }
        public FleetEnum.ConsumptionUnit ConsumptionUnit { get; set; }
        public string DisplayFormat { get; set; }
        /// <summary>
        /// An int count of seconds, 0 when unset.
        /// </summary>
        public int MapRefreshRateSeconds { get; set; }
        public bool DisplayTimezone { get; set; }
    }

    public class ThresholdsDto
    {
        /// <summary>
        /// Overspeeding is an int, while the two harsh thresholds are doubles.
        /// </summary>
        public int Overspeeding { get; set; }
        public double HarshBraking { get; set; }
        public double HarshAcceleration { get; set; }
    }

    public class AssetDetailsDto
    {
        public long Id { get; set; }
        public string Description { get; set; }
        public string AssetCode { get; set; }
        public string RegistrationNumber { get; set; }
        public string FleetNumber { get; set; }
        public string Vin { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public int? Year { get; set; }
        public string EngineNumber { get; set; }
        public double? TargetFuelConsumption { get; set; }
        public string Colour { get; set; }
        public string AdditionalMobileDevice { get; set; }
        public string Notes { get; set; }
        public string Icon { get; set; }
        public string IconColour { get; set; }
        public string Imei { get; set; }
        public double? Odometer { get; set; }
        public long? AssetTypeId { get; set; }
        public long? SiteId { get; set; }
        public long? DefaultDriverId { get; set; }
        public string CountryCode { get; set; }
        public string FuelType { get; set; }
        public string AccountNumber { get; set; }
        public string ImageUrl { get; set; }
        /// <summary>
        /// Image holds raw bytes alongside ImageUrl, and either may be null.
        /// </summary>
        public byte[] Image { get; set; }
        /// <summary>
        /// Starts as a ThresholdsDto with all three values 0, so Thresholds is not null unless
        /// something assigns null.
        /// </summary>
        public ThresholdsDto Thresholds { get; set; } = new ThresholdsDto();
    }
}
