/*
 * Holds small shared helpers of the core layer that keep no mutable state: binding converters,
 * constant palettes and limits, event argument types, a profile snapshot and a string helper. The
 * pieces with real logic are the converters, ErrorText, which maps a failed call's exception to
 * the message a user sees, and AnalyticsEvents.Track, which forwards a named event to App Center
 * with at most one detail value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Converters;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Language;

namespace TalsaTix.Fleet.Core.Converters
{
    /// <summary>
    /// It is its own inverse, so one converter flips a flag in both directions of a two-way
    /// binding.
    /// </summary>
    public class InvertedBooleanValueConverter : MvxValueConverter<bool, bool>
    {
        protected override bool Convert(bool value, Type targetType, object parameter, CultureInfo culture) => !value;
        protected override bool ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture) => !value;
    }

    /// <summary>An ISO date-time to a day header: "Today", "Yesterday" or the date.</summary>
    public class HeaderStateFormatValueConverter : MvxValueConverter<string, string>
    {
        /// <summary>
        /// With DateTimeStyles.None, a string without an offset is read as local time. Anything
        /// unparseable, including null, is passed through unchanged instead of throwing. Only the
        /// forward direction is overridden.
        /// </summary>
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture) =>
            DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var time) ? ViewModels.Content.DayHeader.Text(time) : value;
    }
}

namespace TalsaTix.Fleet.Core.Styles
{
    /// <summary>The app's colours, shared by every platform (the views turn them into platform colours).</summary>
    public static class SharedColors
    {
        /// <summary>
        /// The three-argument FromArgb overload makes every colour here fully opaque.
        /// </summary>
        public static readonly Color LighterGrey = Color.FromArgb(0xF4, 0xF4, 0xF4);
        public static readonly Color LightGrey = Color.FromArgb(0xDD, 0xDD, 0xDD);
        public static readonly Color DarkGrey = Color.FromArgb(0x66, 0x66, 0x66);
        public static readonly Color GreyText = Color.FromArgb(0x8A, 0x8A, 0x8A);
        public static readonly Color PrimaryText = Color.FromArgb(0x23, 0x1F, 0x20);
        public static readonly Color AccentColor = Color.FromArgb(0x1F, 0x6F, 0xD1);
        public static readonly Color FireBrickRed = Color.FromArgb(0xB2, 0x22, 0x22);
        public static readonly Color DrivingEventsBarGraph = Color.FromArgb(0xF0, 0x8A, 0x1C);
        public static readonly Color DrivingOtherEventsBarGraph = Color.FromArgb(0x8A, 0x8A, 0x8A);
        public static readonly Color AverageTripDistanceBarGraph = Color.FromArgb(0x2E, 0x9E, 0x48);
        public static readonly Color AverageTripDurationBarGraph = Color.FromArgb(0x1F, 0x6F, 0xD1);
    }
}

namespace TalsaTix.Fleet.Core.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>Runs the task without awaiting it; the MvvmCross work tracker reports its failure.</summary>
        public static void FireAndForget(this Task task) => MvxWork.Forget(task);
    }
}

namespace TalsaTix.Fleet.Core.Interfaces
{
    /// <summary>Something that fetches its data from the server when asked.</summary>
    public interface IDataLoader
    {
        Task LoadAsync();
    }
}

namespace TalsaTix.Fleet.Core.CustomEventArgs
{
    public class ErrorHandledEventArgs : EventArgs
    {
        /// <summary>
        /// Pairs a message with the exception behind it; both are fixed at construction and cannot
        /// change afterwards.
        /// </summary>
        public ErrorHandledEventArgs(string message, Exception error)
        {
            Message = message;
            Error = error;
        }

        public string Message { get; }
        public Exception Error { get; }
    }
}

namespace TalsaTix.Fleet.Core.Constants
{
    public static class MapConstants
    {
        /// <summary>Above this many assets or drivers turning clustering off is warned against.</summary>
        public const int MaxUnclusteredPins = 50;
        public const int MinRefreshSeconds = 5;
    }
}

namespace TalsaTix.Fleet.Core.Constants.Analytics
{
    /// <summary>Usage events sent to App Center.</summary>
    public static class AnalyticsEvents
    {
        public const string Login = "Login", Logout = "Logout", AssetSaved = "AssetSaved", TransactionAdded = "TransactionAdded", RuleSaved = "RuleSaved";

        /// <summary>
        /// A null detail sends no properties at all; otherwise the value goes under the single key
        /// "detail", so Track(AssetSaved, "42") sends detail = 42.
        /// </summary>
        public static void Track(string name, string detail = null) =>
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(name, detail == null ? null : new Dictionary<string, string> { ["detail"] = detail });
    }
}

namespace TalsaTix.Fleet.Core.Constants.Error
{
    /// <summary>The message the user sees for a failed server call.</summary>
    public static class ErrorText
    {
        /// <summary>
        /// Arms are tried in order, so the 404 case must stay above the general ApiException arm,
        /// which shows the server's own message. TaskCanceledException shares the unreachable text
        /// with HttpRequestException because an HttpClient timeout surfaces as a cancellation.
        /// Every other exception type gets the generic text.
        /// </summary>
        public static string Describe(Exception e) => e switch
        {
            ApiException api when api.StatusCode == HttpStatusCode.NotFound => Resources.NotFoundError,
            ApiException api => api.Message,
            HttpRequestException _ => Resources.ServerUnreachable,
            TaskCanceledException _ => Resources.ServerUnreachable,
            _ => Resources.UnexpectedError
        };
    }
}

namespace TalsaTix.Fleet.Core.Models.Users
{
    /// <summary>The signed-in user as the menu and the settings show them.</summary>
    public class UserProfile
    {
        public UserProfile(Common.Models.AccountDto account, string userName)
        {
            // account may be null; then the user name stands in as display name, and the
            // organisation and picture stay null. A null FullName also falls back to userName.
            DisplayName = account?.FullName ?? userName;
            OrganisationName = account?.OrganisationName;
            Picture = account?.ProfileImage;
        }

        public string DisplayName { get; }
        public string OrganisationName { get; }
        public byte[] Picture { get; }
    }
}

namespace TalsaTix.Fleet.Core.MVP.Events
{
    /// <summary>The map started or stopped following a favourite.</summary>
    public class FollowChangedEventArgs : EventArgs
    {
        public FollowChangedEventArgs(ViewModels.Favourites.FavouriteViewModel followed) { Followed = followed; }
        public ViewModels.Favourites.FavouriteViewModel Followed { get; }
    }
}

namespace TalsaTix.Fleet.Common.ext
{
    public static class StringExt
    {
        /// <summary>
        /// Blank means null, empty or whitespace only; other values are trimmed, e.g. "  abc "
        /// gives "abc" and "   " gives null.
        /// </summary>
        public static string NullIfBlank(this string value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();
    }
}
