/*
 * Adds dialog and permission helpers to IUserInteraction. CheckPermission takes a list of
 * PermissionRequest values one at a time through the Plugin.Permissions flow. For each one it
 * checks the status, explains when the platform asks for a rationale, requests the permission and
 * offers the app settings after a denial. It returns each permission's outcome as the app's own
 * PermissionResponse.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities.Platform.UserInteraction;

namespace TalsaTix.Fleet.Core.Platform.UserInteraction
{
    /// <summary>A permission to ask for, with the texts shown when the user must be told why or sent to the settings.</summary>
    public class PermissionRequest
    {
        public Permission Permission { get; private set; }
        public string Rationale { get; private set; }
        public string RationaleTitle { get; private set; }
        public string SettingsMessage { get; private set; }
        public string SettingsTitle { get; private set; }

        /// <summary>
        /// This is the only way to build a request, because all setters are private.
        /// </summary>
        public static PermissionRequest NewRequest(Permission permission, string rationale, string rationaleTitle, string settingsMessage, string settingsTitle) =>
            new PermissionRequest { Permission = permission, Rationale = rationale, RationaleTitle = rationaleTitle, SettingsMessage = settingsMessage, SettingsTitle = settingsTitle };
    }

    public static class UserInteractionExtensions
    {
        public static Task<bool> ConfirmAsync(this IUserInteraction ui, string message, string title, string positive, string negative, Action positiveAction = null) =>
            ui.ConfirmAsync(message, title, positive, negative, positiveAction);

        public static void Confirm(this IUserInteraction ui, string message, Action positiveAction, string title, string positive, string negative) =>
            ui.Confirm(message, positiveAction, title, positive, negative);

        /// <summary>Checks each permission, explains and asks where needed, and offers the app settings when one stays denied.</summary>
        public static async Task<Dictionary<Permission, PermissionResponse>> CheckPermission(this IUserInteraction ui, params PermissionRequest[] requests)
        {
            var permissions = CrossPermissions.Current;
            var result = new Dictionary<Permission, PermissionResponse>();
            // Requests are handled in turn, so only one system prompt is open at a time; a
            // permission listed twice keeps its last outcome, and no requests give an empty
            // result.
            foreach (var request in requests)
            {
                // ConfigureAwait(true) resumes on the caller's context, which the alerts and the
                // settings dialog after each await need.
                var status = await permissions.CheckPermissionStatusAsync(request.Permission).ConfigureAwait(true);
                // An already granted permission skips every dialog.
                if (status != PermissionStatus.Granted)
                {
                    if (await permissions.ShouldShowRequestPermissionRationaleAsync(request.Permission).ConfigureAwait(true))
                        await ui.AlertAsync(request.Rationale, request.RationaleTitle, Resources.Ok).ConfigureAwait(true);
                    var answers = await permissions.RequestPermissionsAsync(request.Permission).ConfigureAwait(true);
                    // A reply that lacks this permission counts as Unknown.
                    status = answers.TryGetValue(request.Permission, out var s) ? s : PermissionStatus.Unknown;
                    if (status == PermissionStatus.Denied && await ui.ConfirmAsync(request.SettingsMessage, request.SettingsTitle, Resources.Settings, Resources.Cancel).ConfigureAwait(true))
                        permissions.OpenAppSettings();
                }
                // Restricted becomes Limited, and every status not named here, Denied included,
                // becomes Denied.
                result[request.Permission] = status switch
                {
                    PermissionStatus.Granted => PermissionResponse.Granted,
                    PermissionStatus.Restricted => PermissionResponse.Limited,
                    PermissionStatus.Unknown => PermissionResponse.Unknown,
                    _ => PermissionResponse.Denied
                };
            }
            return result;
        }
    }
}
