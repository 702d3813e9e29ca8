// Part of the fleet web API stand-in: trips of an asset or driver, their sub-trips, events and positions, trip edits.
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
        static partial void MapTrips(RouteGroupBuilder signedIn, Fleet fleet)
        {
            JsonObject[] Trips() => fleet.List("trips").OfType<JsonObject>().ToArray();
            JsonObject[] EventsOf(JsonObject trip) => fleet.List("tripEvents").OfType<JsonObject>()
                .Where(e => (long)e["tripId"] == (long)trip["id"] || (long)e["tripId"] == ((long?)trip["parentTripId"] ?? 0) && Within(trip, (DateTimeOffset)e["time"]))
                .OrderBy(e => (DateTimeOffset)e["time"]).ToArray();
            static bool Within(JsonObject trip, DateTimeOffset time) =>
                time >= (DateTimeOffset)trip["startTime"] && (trip["endTime"] == null || time <= (DateTimeOffset)trip["endTime"]);
            static JsonArray Array(JsonNode[] nodes) => new JsonArray(nodes.Select(n => n.DeepClone()).ToArray());

            // A trip as the app's TripDto reads it, seen from the asset's side or the driver's.
            JsonNode TripDto(JsonObject trip, bool driver)
            {
                var dto = (JsonObject)trip.DeepClone();
                dto.Remove("positions");
                var other = fleet.Find(driver ? "assets" : "drivers", (long?)trip[driver ? "assetId" : "driverId"] ?? 0);
                dto["favouriteId"] = trip[driver ? "driverId" : "assetId"]?.DeepClone();
                dto["isDriver"] = driver;
                dto["associatedName"] = other?["name"]?.DeepClone();
                dto["classificationName"] = trip["classificationId"] is JsonNode id ? fleet.Find("tripClassifications", (long)id)?["name"]?.DeepClone() : null;
                dto["numberOfSubTrips"] = Trips().Count(t => (long?)t["parentTripId"] == (long)trip["id"]);
                dto["numberOfEvents"] = EventsOf(trip).Length;
                return dto;
            }

            foreach (var kind in new[] { "assets", "drivers" })
            {
                var driver = kind == "drivers";
                signedIn.MapGet(kind + "/{id:long}/trips", (long id, int? skip, int? take) =>
                {
                    if (fleet.Find(kind, id) == null)
                        return Results.NotFound();
                    if (skip < 0 || take < 0)
                        return Results.BadRequest();
                    return Results.Json(new JsonArray(fleet.TripsOf(kind, id)
                        .OrderByDescending(t => (DateTimeOffset)t["startTime"]).Skip(skip ?? 0).Take(take ?? int.MaxValue).Select(t => TripDto(t, driver)).ToArray()));
                });
            }
            signedIn.MapGet("trips/{id:long}/subtrips", (long id) => fleet.Find("trips", id) == null ? Results.NotFound()
                : Results.Json(new JsonArray(Trips().Where(t => (long?)t["parentTripId"] == id).OrderBy(t => (DateTimeOffset)t["startTime"]).Select(t => TripDto(t, false)).ToArray())));
            signedIn.MapGet("trips/{id:long}/events", (long id) => fleet.Find("trips", id) is JsonObject trip ? Results.Json(Array(EventsOf(trip))) : Results.NotFound());
            signedIn.MapGet("trips/{id:long}/positions", (long id) =>
            {
                var trip = fleet.Find("trips", id);
                if (trip == null)
                    return Results.NotFound();
                // A sub-trip's positions are its part of its parent's; a trip without recorded positions has its start and end.
                var recorded = (trip["positions"] ?? fleet.Find("trips", (long?)trip["parentTripId"] ?? 0)?["positions"])?.AsArray().OfType<JsonObject>()
                    .Where(p => Within(trip, (DateTimeOffset)p["timestamp"])).ToArray();
                if (recorded?.Length > 0)
                    return Results.Json(Array(recorded));
                return Results.Json(new JsonArray(new[] { (End: "start", Time: trip["startTime"]), (End: "end", Time: trip["endTime"]) }
                    .Where(p => trip[p.End + "Latitude"] != null && p.Time != null)
                    .Select(p => (JsonNode)new JsonObject
                    {
                        ["latitude"] = trip[p.End + "Latitude"].DeepClone(),
                        ["longitude"] = trip[p.End + "Longitude"].DeepClone(),
                        ["timestamp"] = p.Time.DeepClone(),
                        ["address"] = trip[p.End + "Address"]?.DeepClone()
                    }).ToArray()));
            });
            signedIn.MapPut("trips/{id:long}", (HttpContext ctx, long id, TripUpdate body) =>
            {
                if (Fleet.RefuseWrite(ctx) is IResult refused)
                    return refused;
                var trip = fleet.Find("trips", id);
                if (trip == null)
                    return Results.NotFound();
                if (body.ClassificationId is long classification && fleet.Find("tripClassifications", classification) == null)
                    return Results.BadRequest("Unknown trip classification.");
                trip["classificationId"] = body.ClassificationId;
                trip["comments"] = body.Comments;
                return Results.Json(TripDto(trip, false));
            });
            signedIn.MapGet("trip-classifications", () => Results.Json(fleet.List("tripClassifications")));
            signedIn.MapGet("events/{id:long}", (long id) => fleet.Find("tripEvents", id) is JsonObject e ? Results.Json(e) : Results.NotFound());
        }

        record TripUpdate(long? ClassificationId, string Comments);
    }
}
