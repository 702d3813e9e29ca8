// Part of the fleet web API stand-in: an asset's transactions (fuel purchases and costs), its details,
// new assets, and the cost, fuel and asset type lists.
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
        static partial void MapTransactions(RouteGroupBuilder signedIn, Fleet fleet)
        {
            signedIn.MapGet("cost-types", () => Results.Json(fleet.List("costTypes")));
            signedIn.MapGet("fuel-types", () => Results.Json(fleet.List("fuelTypes")));
            signedIn.MapGet("asset-types", () => Results.Json(fleet.List("assetTypes")));

            // Newest first.
            signedIn.MapGet("assets/{id:long}/transactions", (long id) => fleet.Find("assets", id) == null ? Results.NotFound()
                : Results.Json(new JsonArray(fleet.List("transactions").Where(t => (long)t["assetId"] == id)
                    .OrderByDescending(t => (DateTimeOffset)t["date"]).Select(t => t.DeepClone()).ToArray())));

            // A fuel purchase needs its volume, a cost one of the cost types; both a positive amount and a date not ahead of today.
            signedIn.MapPost("assets/{id:long}/transactions", (HttpContext ctx, long id, JsonObject body) =>
            {
                if (Fleet.RefuseWrite(ctx) is IResult refused) return refused;
                var asset = fleet.Find("assets", id);
                if (asset == null)
                    return Results.NotFound();
                var isFuel = (bool?)body["isFuel"] == true;
                var costType = isFuel ? null : fleet.Find("costTypes", (long?)body["costTypeId"] ?? 0);
                if ((decimal?)body["amount"] is not > 0 || (DateTimeOffset?)body["date"] is not DateTimeOffset date || date.Date > DateTime.Today.AddDays(1)
                    || (isFuel ? (double?)body["volume"] is not > 0 : costType == null))
                    return Results.BadRequest();
                var transaction = (JsonObject)body.DeepClone();
                transaction["id"] = fleet.NextId("transactions");
                transaction["assetId"] = id;
                transaction["typeName"] = isFuel ? body["typeName"]?.DeepClone() ?? asset["details"]?["fuelType"]?.DeepClone() : costType["name"].DeepClone();
                fleet.List("transactions").Add(transaction);
                return Results.Json(transaction.DeepClone());
            });

            signedIn.MapGet("assets/{id:long}/details", (long id) => fleet.Find("assets", id) is JsonObject asset ? Results.Json(Details(asset)) : Results.NotFound());
            signedIn.MapPut("assets/{id:long}/details", (HttpContext ctx, long id, JsonObject body) =>
            {
                if (Fleet.RefuseWrite(ctx) is IResult refused) return refused;
                return fleet.Find("assets", id) is JsonObject asset ? Save(fleet, asset, body) : Results.NotFound();
            });
            // A new asset joins the fleet list under its description.
            signedIn.MapPost("assets", (HttpContext ctx, JsonObject body) =>
            {
                if (Fleet.RefuseWrite(ctx) is IResult refused) return refused;
                var asset = new JsonObject { ["id"] = fleet.NextId("assets"), ["name"] = body["description"]?.DeepClone() };
                var saved = Save(fleet, asset, body);
                if (asset["details"] != null)
                    fleet.List("assets").Add(asset);
                return saved;
            });
        }

        /// <summary>The asset's details: what was saved with it, and what the fleet list shows of it.</summary>
        static JsonObject Details(JsonObject asset)
        {
            var details = (JsonObject)(asset["details"]?.DeepClone() ?? new JsonObject());
            foreach (var key in new[] { "id", "description", "registrationNumber", "fleetNumber", "assetCode", "icon", "siteId", "imageUrl" })
                details[key] = asset[key]?.DeepClone();
            details["iconColour"] = asset["iconColor"]?.DeepClone();
            details["assetTypeId"] = asset["assetType"]?["id"]?.DeepClone();
            details["defaultDriverId"] = asset["associatedId"]?.DeepClone();
            return details;
        }

        /// <summary>Keeps the details on the asset and what the fleet list shows of them; 400 where a required field is empty or a chosen item unknown.</summary>
        static IResult Save(Fleet fleet, JsonObject asset, JsonObject body)
        {
            var description = (string)body["description"];
            var type = fleet.Find("assetTypes", (long?)body["assetTypeId"] ?? 0);
            var siteId = (long?)body["siteId"];
            var site = siteId == null ? null : fleet.Find("sites", siteId.Value);
            var driverId = (long?)body["defaultDriverId"];
            var driver = driverId == null ? null : fleet.Find("drivers", driverId.Value);
            var imei = (string)body["imei"];
            if (string.IsNullOrWhiteSpace(description) || type == null || siteId != null && site == null || driverId != null && driver == null
                || !string.IsNullOrEmpty(imei) && (imei.Length != 15 || !imei.All(char.IsDigit)))
                return Results.BadRequest();
            var details = (JsonObject)body.DeepClone();
            details["id"] = asset["id"].DeepClone();
            asset["details"] = details;
            foreach (var key in new[] { "description", "registrationNumber", "fleetNumber", "assetCode", "icon", "siteId", "imageUrl" })
                asset[key] = body[key]?.DeepClone();
            asset["iconColor"] = body["iconColour"]?.DeepClone() ?? asset["iconColor"]?.DeepClone();
            asset["icon"] ??= type["defaultIcon"].DeepClone();
            asset["assetType"] = type.DeepClone();
            asset["siteName"] = site?["name"]?.DeepClone();
            asset["associatedId"] = driverId;
            asset["associatedName"] = driver?["name"]?.DeepClone();
            return Results.Json(Details(asset));
        }
    }
}
