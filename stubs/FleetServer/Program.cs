// Stands in for the fleet web API the app's core calls: an ASP.NET Core minimal API on 127.0.0.1,
// its data held in memory and seeded from seed.json beside it.
using System;
using System.IO;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;

namespace FleetServer
{
    public static class FleetServerApp
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>Builds the server on the given loopback url with its data read from the seed file.</summary>
        public static WebApplication Build(string url, string seedPath)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            var data = JsonNode.Parse(File.ReadAllText(seedPath));
            return app;
        }

        public static void Main(string[] args)
        {
            var url = args.Length > 0 ? args[0] : DefaultUrl;
            Build(url, Path.Combine(AppContext.BaseDirectory, "seed.json")).Run();
        }
    }
}
