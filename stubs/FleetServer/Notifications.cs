// Part of the fleet web API stand-in: notifications (read, delete, the ones a push tells of) and notification rules
// with the event types and locations they choose from.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace FleetServer
{
    public static partial class FleetServerApp
    {
        static Fleet _lastBuilt;

        /// <summary>
        /// For the host's push, called in-process: the server keeps the new notification a push message tells of
        /// (<paramref name="args"/>: its fields as JSON, as the message's "args" carries them) on the server built last,
        /// unread, with the next id and, when it has none, the time now. Args that are no JSON object add nothing.
        /// </summary>
        public static void AddNotification(string args)
        {
            JsonObject notification;
            try { notification = JsonNode.Parse(args ?? "") as JsonObject; }
            catch (JsonException) { return; }
            var list = _lastBuilt?.List("notifications");
            if (notification == null || list == null)
                return;
            lock (list)
            {
                notification["id"] = _lastBuilt.NextId("notifications");
                notification["eventTime"] ??= DateTimeOffset.Now;
                notification["isRead"] = false;
                list.Add(notification);
            }
        }

        static partial void MapNotifications(RouteGroupBuilder signedIn, Fleet fleet)
        {
            _lastBuilt = fleet;
            signedIn.MapPost("notifications/{id:long}/read", (long id) =>
            {
                if (fleet.Find("notifications", id) is not JsonObject notification)
                    return Results.NotFound();
                notification["isRead"] = true;
                return Results.Ok();
            });
            signedIn.MapPost("notifications/delete", (HttpContext ctx, NotificationOrRuleIds body) =>
            {
                if (Fleet.RefuseWrite(ctx) is IResult refused) return refused;
                return DeleteNotificationsOrRules(fleet, "notifications", body);
            });

            signedIn.MapGet("notification-rules", () => Results.Json(fleet.List("notificationRules")));
            signedIn.MapPost("notification-rules", (HttpContext ctx, JsonObject rule) =>
            {
                if (Fleet.RefuseWrite(ctx) is IResult refused) return refused;
                if (RuleError(fleet, rule) is IResult bad) return bad;
                rule["id"] = fleet.NextId("notificationRules");
                fleet.List("notificationRules").Add(rule);
                return Results.Json(rule);
            });
            signedIn.MapPut("notification-rules/{id:long}", (HttpContext ctx, long id, JsonObject rule) =>
            {
                if (Fleet.RefuseWrite(ctx) is IResult refused) return refused;
                var rules = fleet.List("notificationRules");
                if (fleet.Find("notificationRules", id) is not JsonObject old)
                    return Results.NotFound();
                if (RuleError(fleet, rule) is IResult bad) return bad;
                rule["id"] = id;
                rules[rules.IndexOf(old)] = rule;
                return Results.Json(rule);
            });
            signedIn.MapPost("notification-rules/delete", (HttpContext ctx, NotificationOrRuleIds body) =>
            {
                if (Fleet.RefuseWrite(ctx) is IResult refused) return refused;
                return DeleteNotificationsOrRules(fleet, "notificationRules", body);
            });

            signedIn.MapGet("event-types", () => Results.Json(fleet.List("eventTypes")));
            signedIn.MapGet("locations", () => Results.Json(fleet.List("locations")));
        }

        /// <summary>A rule needs a name, an asset or driver, an event or a location condition, and only ids the server knows.</summary>
        static IResult RuleError(Fleet fleet, JsonObject rule)
        {
            bool Known(string field, string list) => (rule[field] as JsonArray ?? new JsonArray()).All(id => id != null && fleet.Find(list, (long)id) != null);
            var locationIds = (rule["locationIds"] as JsonObject ?? new JsonObject()).SelectMany(kind => kind.Value as JsonArray ?? new JsonArray()).ToList();
            if (string.IsNullOrWhiteSpace((string)rule["name"]))
                return Results.BadRequest("A rule needs a name.");
            if ((rule["assetIds"] as JsonArray)?.Count + (rule["driverIds"] as JsonArray)?.Count is not > 0)
                return Results.BadRequest("A rule needs an asset or a driver.");
            if ((rule["eventIds"] as JsonArray)?.Count is not > 0 && locationIds.Count == 0 && rule["movementBetween"]?.GetValue<bool>() != true)
                return Results.BadRequest("A rule needs an event or a location condition.");
            if (!Known("assetIds", "assets") || !Known("driverIds", "drivers") || !Known("eventIds", "eventTypes")
                || !locationIds.All(id => id != null && fleet.Find("locations", (long)id) != null))
                return Results.BadRequest("A rule names an unknown asset, driver, event or location.");
            return null;
        }

        /// <summary>Removes the items with those ids from the list; none when one of them is unknown.</summary>
        static IResult DeleteNotificationsOrRules(Fleet fleet, string list, NotificationOrRuleIds body)
        {
            if (body?.Ids == null || body.Ids.Count == 0)
                return Results.BadRequest();
            var found = body.Ids.Select(id => fleet.Find(list, id)).ToList();
            if (found.Contains(null))
                return Results.NotFound();
            foreach (var item in found)
                fleet.List(list).Remove(item);
            return Results.Ok();
        }

        record NotificationOrRuleIds(List<long> Ids);
    }
}
