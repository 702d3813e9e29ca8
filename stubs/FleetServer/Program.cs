// Stands in for the fleet web API the app's core calls: an ASP.NET Core minimal API on 127.0.0.1,
// its data held in memory and seeded from seed.json beside it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;

namespace FleetServer
{
    public static partial class FleetServerApp
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";
        static readonly string[] States = { "Licensed", "InTrial", "WarningPeriod", "TrialExpired", "Unlicensed", "ReadOnly", "Expired" };
        static readonly ConcurrentDictionary<string, (string State, int DaysLeft)> Subscriptions = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>For tests only, called in-process: gives the user's account another subscription state (null: back to trial expired).</summary>
        public static void SetSubscriptionState(string userName, string state, int trialDaysLeft = 0)
        {
            if (state == null)
                Subscriptions.TryRemove(userName, out _);
            else if (!States.Contains(state))
                throw new ArgumentException("Unknown subscription state: " + state, nameof(state));
            else
                Subscriptions[userName] = (state, trialDaysLeft);
        }

        /// <summary>Builds the server on the given loopback url with its data read from the seed file.</summary>
        public static WebApplication Build(string url, string seedPath)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            var fleet = new Fleet(ShiftedToToday(File.ReadAllText(seedPath)));
            var data = fleet.Data;
            var tokens = new ConcurrentDictionary<string, JsonObject>();
            var gate = new SemaphoreSlim(1);

            JsonArray List(string name) => fleet.List(name);
            JsonObject UserNamed(string name) => List("users").OfType<JsonObject>().FirstOrDefault(u => string.Equals((string)u["userName"], name?.Trim(), StringComparison.OrdinalIgnoreCase));
            JsonObject Me(HttpContext c) => Fleet.Me(c);
            JsonObject Account(JsonObject user) => fleet.Account(user);

            // One request at a time over the in-memory data; signed-in calls carry a token from api/auth/login.
            var api = app.MapGroup("api").AddEndpointFilter(async (ctx, next) =>
            {
                await gate.WaitAsync();
                try { return await next(ctx); }
                finally { gate.Release(); }
            });
            var signedIn = api.MapGroup("").AddEndpointFilter(async (ctx, next) =>
            {
                var header = ctx.HttpContext.Request.Headers.Authorization.ToString();
                if (!header.StartsWith("Bearer ") || !tokens.TryGetValue(header[7..].Trim(), out var user))
                    return Results.Unauthorized();
                ctx.HttpContext.Items["user"] = user;
                return await next(ctx);
            });

            api.MapPost("auth/login", (Credentials body) =>
            {
                var user = UserNamed(body.UserName);
                if (user == null || (string)user["password"] != body.Password)
                    return Results.Unauthorized();
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = user;
                return Results.Json(new JsonObject { ["token"] = token, ["account"] = Account(user) });
            });
            api.MapPost("auth/forgot-password", (Credentials body) => UserNamed(body.UserName) == null ? Results.NotFound() : Results.Ok());
            api.MapGet("auth/terms", () => Results.Json((string)data["terms"]));

            signedIn.MapGet("account", (HttpContext c) => Results.Json(Account(Me(c))));
            signedIn.MapPost("account/device-token", (HttpContext c, DeviceToken body) =>
            {
                if (string.IsNullOrWhiteSpace(body?.Token))
                    return Results.BadRequest();
                Me(c)["deviceToken"] = body.Token;
                return Results.Ok();
            });
            signedIn.MapGet("settings", (HttpContext c) => Results.Json(Me(c)["settings"] ?? data["settings"]));
            foreach (var kind in new[] { "assets", "drivers" })
            {
                // The user's organisation's (organisation 1 where the seed names none).
                signedIn.MapGet(kind, (HttpContext c) => Results.Json(new JsonArray(List(kind).Where(f => ((long?)f["organisationId"] ?? 1) == (long)Me(c)["organisationId"]).Select(f => (JsonNode)Fleet.WithoutPosition(f)).ToArray())));
                signedIn.MapGet(kind + "/{id:long}/position", (long id) =>
                {
                    var position = List(kind).FirstOrDefault(f => (long)f["id"] == id)?["position"]?.DeepClone();
                    if (position == null)
                        return Results.NotFound();
                    position["favouriteId"] = id;
                    return Results.Json(position);
                });
            }
            signedIn.MapGet("notifications", (int? skip, int? take) =>
                Results.Json(new JsonArray(List("notifications").OrderByDescending(n => (DateTimeOffset)n["eventTime"])
                    .Skip(skip ?? 0).Take(take ?? int.MaxValue).Select(n => n.DeepClone()).ToArray())));
            signedIn.MapGet("sites", () => Results.Json(List("sites")));
            signedIn.MapGet("options/{kind}", (string kind) => kind is "countries" or "currencies" or "languages" ? Results.Json(List(kind)) : Results.NotFound());
            MapFleet(signedIn, fleet);
            MapTrips(signedIn, fleet);
            MapTransactions(signedIn, fleet);
            MapDashboard(signedIn, fleet);
            MapNotifications(signedIn, fleet);
            MapSettings(signedIn, fleet);
            return app;
        }

        // Each area's endpoints, in a file of its own beside this one, over the same data.
        static partial void MapFleet(RouteGroupBuilder signedIn, Fleet fleet);
        static partial void MapTrips(RouteGroupBuilder signedIn, Fleet fleet);
        static partial void MapTransactions(RouteGroupBuilder signedIn, Fleet fleet);
        static partial void MapDashboard(RouteGroupBuilder signedIn, Fleet fleet);
        static partial void MapNotifications(RouteGroupBuilder signedIn, Fleet fleet);
        static partial void MapSettings(RouteGroupBuilder signedIn, Fleet fleet);

        /// <summary>The seed's times moved by whole days so that its newest day is today: trips, events and positions stay recent.</summary>
        static string ShiftedToToday(string seed)
        {
            var stamp = new Regex("\"(\\d{4}-\\d{2}-\\d{2})T([^\"]*)\"");
            var newest = stamp.Matches(seed).Select(m => DateTime.Parse(m.Groups[1].Value)).DefaultIfEmpty(DateTime.Today).Max();
            var days = (DateTime.Today - newest).Days;
            return stamp.Replace(seed, m => "\"" + DateTime.Parse(m.Groups[1].Value).AddDays(days).ToString("yyyy-MM-dd") + "T" + m.Groups[2].Value + "\"");
        }

        /// <summary>The server's data and what every area's endpoints share.</summary>
        public sealed class Fleet
        {
            public Fleet(string json) { Data = JsonNode.Parse(json).AsObject(); }

            public JsonObject Data { get; }

            /// <summary>A top-level list of the data, made empty where the seed has none.</summary>
            public JsonArray List(string name) => (Data[name] ??= new JsonArray()).AsArray();

            public JsonObject Find(string list, long id) => List(list).OfType<JsonObject>().FirstOrDefault(o => (long)o["id"] == id);

            public long NextId(string list) => List(list).OfType<JsonObject>().Select(o => (long)o["id"]).DefaultIfEmpty(0).Max() + 1;

            /// <summary>The trips (not their legs) of an asset or driver ("assets" or "drivers").</summary>
            public IEnumerable<JsonObject> TripsOf(string kind, long id) => List("trips").OfType<JsonObject>()
                .Where(t => t["parentTripId"] == null && (long?)t[kind == "drivers" ? "driverId" : "assetId"] == id);

            /// <summary>An asset or driver as the lists answer it: without its position, which has an endpoint of its own.</summary>
            public static JsonObject WithoutPosition(JsonNode favourite)
            {
                var entity = (JsonObject)favourite.DeepClone();
                entity.Remove("position");
                return entity;
            }

            /// <summary>The signed-in user of the call.</summary>
            public static JsonObject Me(HttpContext c) => (JsonObject)c.Items["user"];

            /// <summary>The user's account as the app sees it, with its subscription state.</summary>
            public JsonObject Account(JsonObject user)
            {
                var account = (JsonObject)user.DeepClone();
                account.Remove("password");
                account.Remove("deviceToken");
                var sub = Subscription(user);
                account["organisationName"] = List("organisations").FirstOrDefault(o => (long)o["id"] == (long)user["organisationId"])?["name"]?.DeepClone();
                account["subscriptionState"] = sub.State;
                account["trialDaysLeft"] = sub.DaysLeft;
                account["unreadNotifications"] = List("notifications").Count(n => n["isRead"]?.GetValue<bool>() != true);
                return account;
            }

            static (string State, int DaysLeft) Subscription(JsonObject user) =>
                Subscriptions.TryGetValue((string)user["userName"], out var s) ? s : (State: "TrialExpired", DaysLeft: 0);

            /// <summary>Null where the caller's subscription allows changes; else the 402 every write answers.</summary>
            public static IResult RefuseWrite(HttpContext c) =>
                Subscription(Me(c)).State is "Licensed" or "InTrial" or "WarningPeriod" ? null
                    : Results.Json("Your trial or subscription has expired: changes are not possible.", statusCode: StatusCodes.Status402PaymentRequired);
        }

        public static void Main(string[] args)
        {
            var url = args.Length > 0 ? args[0] : DefaultUrl;
            Build(url, Path.Combine(AppContext.BaseDirectory, "seed.json")).Run();
        }

        record Credentials(string UserName, string Password);
        record DeviceToken(string Token);
    }
}
