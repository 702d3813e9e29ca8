// Part of the fleet web API stand-in: the user's settings, organisations and profile picture.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace FleetServer
{
    public static partial class FleetServerApp
    {
        static partial void MapSettings(RouteGroupBuilder signedIn, Fleet fleet)
        {
            bool Known(string list, JsonNode code) => fleet.List(list).Any(o => (string)o["code"] == (string)code);

            // The user's own settings (the seed's "settings" until the first save): the app saves them without the
            // subscription check, as it does for every preference but the picture.
            signedIn.MapPut("settings", (HttpContext c, JsonObject body) =>
            {
                if (!Known("languages", body["languageCode"]) || !Known("countries", body["countryCode"]) || !Known("currencies", body["currencyCode"])
                    || (int?)body["mapRefreshRateSeconds"] is not > 0)
                    return Results.BadRequest();
                Fleet.Me(c)["settings"] = body.DeepClone();
                return Results.Json(body);
            });

            signedIn.MapGet("organisations", () => Results.Json(fleet.List("organisations")));
            signedIn.MapPost("organisations/{id:long}/select", (HttpContext c, long id) =>
            {
                if (fleet.Find("organisations", id) == null)
                    return Results.NotFound();
                Fleet.Me(c)["organisationId"] = id;
                return Results.Json(fleet.Account(Fleet.Me(c)));
            });

            signedIn.MapPut("account/profile-picture", (HttpContext c, JsonObject body) =>
            {
                if (Fleet.RefuseWrite(c) is IResult refused)
                    return refused;
                if (body["image"] is not JsonValue image || !image.TryGetValue(out string data) || !IsImage(data))
                    return Results.BadRequest();
                Fleet.Me(c)["profileImage"] = data;
                return Results.Ok();
            });
        }

        /// <summary>Base64 of a PNG or JPEG file.</summary>
        static bool IsImage(string base64)
        {
            var bytes = new byte[base64.Length];
            return Convert.TryFromBase64String(base64, bytes, out var length) && length > 3
                && (bytes[0] == 0x89 && bytes[1] == 0x50 || bytes[0] == 0xFF && bytes[1] == 0xD8);
        }
    }
}
