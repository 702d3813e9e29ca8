// Part of the fleet web API stand-in: the dashboard's figures, computed from the trips and trip events of the chosen period and site.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace FleetServer
{
    public static partial class FleetServerApp
    {
        /// <summary>A top-level trip (legs left out) in the dashboard's period and site, with the asset or driver it counts for and its day.</summary>
        record DashboardTrip(JsonObject Trip, JsonObject Owner, DateTime Day);

        /// <summary>The days a dashboard query covers and their trips.</summary>
        record DashboardScope(DateTime From, DateTime To, List<DashboardTrip> Trips);

        static partial void MapDashboard(RouteGroupBuilder signedIn, Fleet fleet)
        {
            // The trips the query covers: over the range's days (or the chosen days within it), of the site's assets or drivers; null for a bad query.
            DashboardScope Scope(HttpRequest request)
            {
                var query = request.Query;
                var today = DateTime.Today;
                var monthStart = today.AddDays(1 - today.Day);
                (DateTime From, DateTime To)? period = query["range"].ToString() switch
                {
                    "Today" => (today, today),
                    "Yesterday" => (today.AddDays(-1), today.AddDays(-1)),
                    "Last7Days" => (today.AddDays(-6), today),
                    "Last30Days" => (today.AddDays(-29), today),
                    "ThisMonth" => (monthStart, today),
                    "LastMonth" => (monthStart.AddMonths(-1), monthStart.AddDays(-1)),
                    _ => null
                };
                var kind = query["entity"].ToString() switch { "Assets" => "assets", "Drivers" => "drivers", _ => null };
                if (period == null || kind == null || !long.TryParse(query["siteId"].ToString() is { Length: > 0 } site ? site : "0", out var siteId))
                    return null;
                var (from, to) = period.Value;
                if (query["dayStart"].Count > 0)
                {
                    if (!DateTimeOffset.TryParse(query["dayStart"], CultureInfo.InvariantCulture, out var dayStart) || !DateTimeOffset.TryParse(query["dayEnd"], CultureInfo.InvariantCulture, out var dayEnd))
                        return null;
                    from = dayStart.Date > from ? dayStart.Date : from;
                    to = dayEnd.Date.AddDays(-1) < to ? dayEnd.Date.AddDays(-1) : to;
                }
                return new DashboardScope(from, to, fleet.List("trips").OfType<JsonObject>().Where(t => t["parentTripId"] == null)
                    .Select(t => new DashboardTrip(t, fleet.Find(kind, (long?)t[kind == "assets" ? "assetId" : "driverId"] ?? 0), DateTimeOffset.Parse((string)t["startTime"], CultureInfo.InvariantCulture).Date))
                    .Where(t => t.Owner != null && (siteId == 0 || (long?)t.Owner["siteId"] == siteId) && t.Day >= from && t.Day <= to)
                    .ToList());
            }

            static bool LeastFirst(HttpRequest request) => request.Query["leastFirst"] == "true";

            // The events of the covered trips, each with the asset or driver of its trip.
            static List<(JsonObject Event, JsonObject Owner)> Events(Fleet fleet, List<DashboardTrip> trips) =>
                fleet.List("tripEvents").OfType<JsonObject>()
                    .Join(trips, e => (long)e["tripId"], t => (long)t.Trip["id"], (e, t) => (e, t.Owner)).ToList();

            static JsonArray Json(IEnumerable<JsonObject> items) => new JsonArray(items.ToArray<JsonNode>());

            static JsonObject Day(DateTime day) => new JsonObject { ["localDateTime"] = day.ToString("s", CultureInfo.InvariantCulture), ["offsetHours"] = 0 };

            // Events by type over the period, most first.
            signedIn.MapGet("dashboard/driving-events", (HttpRequest request) =>
            {
                if (Scope(request)?.Trips is not { } trips)
                    return Results.BadRequest();
                var counts = Events(fleet, trips).GroupBy(e => (long)e.Event["eventTypeId"])
                    .Select(g => new JsonObject { ["id"] = g.Key, ["category"] = (string)fleet.Find("eventTypes", g.Key)?["name"], ["value1"] = g.Count(), ["value2"] = 0 });
                return Results.Json(Json(Ordered(counts, c => (int)c["value1"], LeastFirst(request))));
            });

            // One event type per asset or driver: its count against the other events' count.
            signedIn.MapGet("dashboard/driving-events/{eventId:long}", (long eventId, HttpRequest request) =>
            {
                if (fleet.Find("eventTypes", eventId) == null)
                    return Results.NotFound();
                if (Scope(request)?.Trips is not { } trips)
                    return Results.BadRequest();
                var events = Events(fleet, trips);
                var counts = events.Count == 0 ? new List<JsonObject>() : trips.GroupBy(t => t.Owner).Select(g =>
                {
                    var own = events.Where(e => e.Owner == g.Key).ToList();
                    var chosen = own.Count(e => (long)e.Event["eventTypeId"] == eventId);
                    return new JsonObject { ["id"] = (long)g.Key["id"], ["category"] = (string)g.Key["name"], ["value1"] = chosen, ["value2"] = own.Count - chosen };
                }).ToList();
                return Results.Json(Json(Ordered(counts, c => ((int)c["value1"], (int)c["value2"]), LeastFirst(request))));
            });

            // A trip's distance (in the settings' unit) or its duration in minutes.
            Func<JsonObject, double> Measure(string measure)
            {
                var perKm = (string)fleet.Data["settings"]?["measurementUnit"] == "Imperial" ? 0.621371 : 1;
                return measure switch
                {
                    "distance" => t => (double)t["distanceKm"] * perKm,
                    "duration" => t => (DateTimeOffset.Parse((string)t["endTime"], CultureInfo.InvariantCulture) - DateTimeOffset.Parse((string)t["startTime"], CultureInfo.InvariantCulture)).TotalMinutes,
                    _ => null
                };
            }

            static JsonObject Figures(IEnumerable<DashboardTrip> trips, Func<JsonObject, double> measure, JsonObject figures)
            {
                var values = trips.Select(t => measure(t.Trip)).ToList();
                figures["totalValue"] = Math.Round(values.Sum(), 1);
                figures["averageValue"] = Math.Round(values.DefaultIfEmpty(0).Average(), 1);
                return figures;
            }

            // The average trip of each of the period's days.
            signedIn.MapGet("dashboard/trip-{measure}", (string measure, HttpRequest request) =>
            {
                if (Measure(measure) is not { } value)
                    return Results.NotFound();
                if (Scope(request) is not { } scope)
                    return Results.BadRequest();
                if (scope.Trips.Count == 0)
                    return Results.Json(new JsonArray());
                return Results.Json(Json(Enumerable.Range(0, (scope.To - scope.From).Days + 1).Select(i => scope.From.AddDays(i)).Select((day, i) =>
                    Figures(scope.Trips.Where(t => t.Day == day), value, new JsonObject
                    {
                        ["id"] = i + 1,
                        ["dateLabelText"] = day.ToString("d MMM", CultureInfo.InvariantCulture),
                        ["dayStart"] = Day(day),
                        ["dayEnd"] = Day(day.AddDays(1))
                    }))));
            });

            // The chosen days' trips per asset or driver: total and average, most or least first.
            signedIn.MapGet("dashboard/trip-{measure}/details", (string measure, HttpRequest request) =>
            {
                if (Measure(measure) is not { } value)
                    return Results.NotFound();
                if (Scope(request)?.Trips is not { } trips)
                    return Results.BadRequest();
                var figures = trips.GroupBy(t => t.Owner).Select(g => Figures(g, value, new JsonObject { ["id"] = (long)g.Key["id"], ["description"] = (string)g.Key["name"] }));
                return Results.Json(Json(Ordered(figures, f => (double)f["totalValue"], LeastFirst(request))));
            });
        }

        static IEnumerable<JsonObject> Ordered<T>(IEnumerable<JsonObject> items, Func<JsonObject, T> key, bool leastFirst) =>
            leastFirst ? items.OrderBy(key) : items.OrderByDescending(key);
    }
}
