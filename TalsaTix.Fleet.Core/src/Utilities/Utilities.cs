/*
 * Static UI helpers: the icon and colour choices for tracked assets, brand colours, a coordinate
 * check, and the central error handler. HandleError writes to the console, raises ErrorHandled,
 * reports exceptions to App Center Crashes and can show a toast through the user-interaction
 * service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using TalsaTix.Fleet.Utilities.Platform.UserInteraction;

namespace TalsaTix.Fleet.Utilities
{
    /// <summary>Tracking icons: key to SVG asset file, and colour key to ARGB hex ("AARRGGBB").</summary>
    public static class AssetIcon
    {
        static readonly string[] Icons = { "car", "van", "truck", "bus", "motorbike", "trailer", "machine", "boat", "person" };

        static readonly KeyValuePair<string, string>[] Colours =
        {
            new("green", "FF2E9E48"), new("blue", "FF1F6FD1"), new("red", "FFD62D2D"), new("orange", "FFF08A1C"),
            new("yellow", "FFF2C81B"), new("purple", "FF7B3FB5"), new("grey", "FF8A8A8A"), new("black", "FF231F20")
        };

        /// <summary>
        /// Each icon key maps to "Icons/{key}.svg"; for example, "van" gives "Icons/van.svg".
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> AssetIcons() => Icons.Select(i => new KeyValuePair<string, string>(i, $"Icons/{i}.svg"));

        public static IEnumerable<KeyValuePair<string, string>> AssetIconColours() => Colours;

        /// <summary>
        /// The first icon, "car".
        /// </summary>
        public static KeyValuePair<string, string> DefaultAssetIcon => AssetIcons().First();

        /// <summary>
        /// The first colour, "green".
        /// </summary>
        public static KeyValuePair<string, string> DefaultAssetIconColour => Colours[0];
    }

    /// <summary>Brand colours as ARGB values.</summary>
    public static class Colors
    {
        /// <summary>
        /// The unchecked cast is needed because 0xFF2E9E48 exceeds int.MaxValue. The stored int is
        /// negative but keeps the same ARGB bits.
        /// </summary>
        public static readonly int TalsaTixGreen = unchecked((int)0xFF2E9E48);
        public static readonly int TalsaTixBlue = unchecked((int)0xFF1F6FD1);
    }

    public static class Utility
    {
        /// <summary>
        /// Besides the range checks, exactly (0, 0) is rejected, so a zeroed position is treated as
        /// invalid.
        /// </summary>
        public static bool IsValidLatLng(double latitude, double longitude) =>
            latitude >= -90 && latitude <= 90 && longitude >= -180 && longitude <= 180 && !(latitude == 0 && longitude == 0);
    }

    /// <summary>Logs failures and, when asked, tells the user through the platform's toast.</summary>
    public static class ErrorHandler
    {
        public static event EventHandler<Core.CustomEventArgs.ErrorHandledEventArgs> ErrorHandled;

        public static void HandleError(Exception ex, bool showMessage) => HandleError(ex?.Message, ex, null, null, showMessage);

        /// <summary>
        /// The event is raised with a null sender because the class is static. Crash tracking runs
        /// only when an exception is given. The toast needs showMessage and a resolvable
        /// IUserInteraction, and its text falls back from message to the exception's message to
        /// empty.
        /// </summary>
        public static void HandleError(string message, Exception ex, string className, string methodName, bool showMessage)
        {
            Console.Error.WriteLine($"[{className ?? "app"}.{methodName ?? "?"}] {message}: {ex}");
            ErrorHandled?.Invoke(null, new Core.CustomEventArgs.ErrorHandledEventArgs(message, ex));
            if (ex != null)
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            if (showMessage && Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<IUserInteraction>(out var ui))
                ui.ToastErrorAlert(message ?? ex?.Message ?? string.Empty);
        }
    }
}
