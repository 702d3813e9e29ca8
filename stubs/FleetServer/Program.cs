// Stands in for the fleet web API the app's core calls: an ASP.NET Core minimal API on 127.0.0.1,
// its data held in memory and seeded from seed.json beside it.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace FleetServer
{
    public static class FleetServerApp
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
            var data = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
            var tokens = new ConcurrentDictionary<string, JsonObject>();
            var gate = new SemaphoreSlim(1);

            JsonArray List(string name) => data[name].AsArray();
            JsonObject UserNamed(string name) => List("users").OfType<JsonObject>().FirstOrDefault(u => string.Equals((string)u["userName"], name?.Trim(), StringComparison.OrdinalIgnoreCase));
            JsonObject Me(HttpContext c) => (JsonObject)c.Items["user"];
            JsonObject Account(JsonObject user)
            {
                var account = (JsonObject)user.DeepClone();
                account.Remove("password");
                account.Remove("deviceToken");
                var sub = Subscriptions.TryGetValue((string)user["userName"], out var s) ? s : (State: "TrialExpired", DaysLeft: 0);
                account["organisationName"] = List("organisations").FirstOrDefault(o => (long)o["id"] == (long)user["organisationId"])?["name"]?.DeepClone();
                account["subscriptionState"] = sub.State;
                account["trialDaysLeft"] = sub.DaysLeft;
                account["unreadNotifications"] = List("notifications").Count(n => n["isRead"]?.GetValue<bool>() != true);
                return account;
            }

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
                Me(c)["deviceToken"] = body.Token;
                return Results.Ok();
            });
            signedIn.MapGet("settings", () => Results.Json(data["settings"]));
            foreach (var kind in new[] { "assets", "drivers" })
            {
                signedIn.MapGet(kind, () => Results.Json(new JsonArray(List(kind).Select(f =>
                {
                    var entity = (JsonObject)f.DeepClone();
                    entity.Remove("position");
                    return (JsonNode)entity;
                }).ToArray())));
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
            return app;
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
