/*
 * Holds the app's shared constants, enums and a zoned date-time model that mirror what the server
 * sends. Permissions wrap string ids in static instances. ModelZonedDateTime carries a local clock
 * time and a UTC offset, and converts to and from DateTimeOffset.
 */
using System;
using System.Globalization;

namespace TalsaTix.Mobile.Core.WebApi.Shared
{
    public static class Constants
    {
        /// <summary>
        /// Permission has no Equals override, so two instances with the same Id compare unequal;
        /// compare Id values, not objects.
        /// </summary>
        public sealed class Permission
        {
            public Permission(string id) { Id = id; }
            public string Id { get; }
        }

        /// <summary>Permission ids the server grants to a signed-in user (NavigationViewModel.Permissions is keyed by them).</summary>
        public static class CorePermissions
        {
            public static readonly Permission CAN_READ_PERSONAL_PROFILE_PIC = new Permission("CanReadPersonalProfilePic");
            public static readonly Permission CAN_EDIT_TRIPS = new Permission("CanEditTrips");
            public static readonly Permission CAN_READ_TRIP_CLASSIFICATION = new Permission("CanReadTripClassification");
            public static readonly Permission CAN_CREATE_ASSETS = new Permission("CanCreateAssets");
            public static readonly Permission CAN_CREATE_COSTS = new Permission("CanCreateCosts");
            public static readonly Permission CAN_MANAGE_NOTIFICATION_RULES = new Permission("CanManageNotificationRules");
        }
    }
}

namespace TalsaTix.Mobile.Core.WebApi.Shared.Enums
{
    public static class CoreEnums
    {
        /// <summary>The account's subscription: a trial, its warning period before expiry, and the expired states.</summary>
        public enum SubscriptionState { Licensed, InTrial, WarningPeriod, TrialExpired, Unlicensed, ReadOnly, Expired }

        public enum ServerSideEventType { EnterLocation, ExitLocation, StartLocation, StopLocation, DurationAtLocation, MovementBetween }

        public enum DaysOfTheWeek { Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Sunday }
    }
}

namespace TalsaTix.Mobile.Core.WebApi.Shared.Models.Helpers
{
    /// <summary>A local date and time with the time zone it was recorded in, as the server sends it.</summary>
    public class ModelZonedDateTime
    {
        public DateTime LocalDateTime { get; set; }
        public string TimeZoneId { get; set; }
        public double OffsetHours { get; set; }

        /// <summary>
        /// The kind is set to Unspecified because DateTimeOffset rejects a Utc time with a nonzero
        /// offset and a Local time whose offset differs from the device's. For example, 14:00 with
        /// OffsetHours 2 gives 14:00+02:00. TimeZoneId plays no part here.
        /// </summary>
        public DateTimeOffset ToDateTimeOffset() => new DateTimeOffset(DateTime.SpecifyKind(LocalDateTime, DateTimeKind.Unspecified), TimeSpan.FromHours(OffsetHours));

        /// <summary>
        /// TimeZoneId stays null, and LocalDateTime is the clock time at the value's own offset.
        /// </summary>
        public static ModelZonedDateTime From(DateTimeOffset value) =>
            new ModelZonedDateTime { LocalDateTime = value.DateTime, OffsetHours = value.Offset.TotalHours };

        /// <summary>
        /// Uses the current culture's short date and time pattern, and drops the offset and zone.
        /// </summary>
        public override string ToString() => LocalDateTime.ToString("g", CultureInfo.CurrentCulture);
    }
}
