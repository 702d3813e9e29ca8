// Part of the fleet web API stand-in: the fleet area, the trail of an asset or driver and the asset a barcode names.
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
        static partial void MapFleet(RouteGroupBuilder signedIn, Fleet fleet)
        {
            // The trail: the positions of the favourite's trips on the last day it drove, in time order.
            foreach (var kind in new[] { "assets", "drivers" })
            {
                signedIn.MapGet(kind + "/{id:long}/trail", (long id) =>
                {
                    if (fleet.Find(kind, id) == null)
                        return Results.NotFound();
                    var trips = fleet.TripsOf(kind, id).Where(t => t["positions"] is JsonArray)
                        .Select(t => (Trip: t, Start: (DateTimeOffset)t["startTime"])).ToList();
                    var lastDay = trips.Select(t => t.Start.Date).DefaultIfEmpty().Max();
                    return Results.Json(new JsonArray(trips.Where(t => t.Start.Date == lastDay).OrderBy(t => t.Start)
                        .SelectMany(t => t.Trip["positions"].AsArray()).Select(p => p.DeepClone()).ToArray()));
                });
            }

            // An asset's barcode is its asset code or its registration number, spaces and case aside.
            signedIn.MapGet("assets/barcode/{code}", (string code) =>
            {
                static string Plain(JsonNode value) => ((string)value ?? "").Replace(" ", "").ToUpperInvariant();
                var wanted = Plain(code);
                if (wanted.Length == 0)
                    return Results.BadRequest();
                var asset = fleet.List("assets").OfType<JsonObject>().FirstOrDefault(a => Plain(a["assetCode"]) == wanted || Plain(a["registrationNumber"]) == wanted);
                if (asset == null)
                    return Results.NotFound();
                return Results.Json(Fleet.WithoutPosition(asset));
            });
        }
    }
}
