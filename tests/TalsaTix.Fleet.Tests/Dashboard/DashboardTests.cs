// The dashboard tab, its three widgets with their details, and its date and site selection, on the seed's trips and events.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using MvvmCross;
using TalsaTix.Fleet.Data.Settings;
using TalsaTix.Fleet.Tests.Start;
using Xunit;
using Res = TalsaTix.Fleet.Language.Resources;

namespace TalsaTix.Fleet.Tests.Dashboard
{
    public class DashboardTests : DeviceTest
    {
        /// <summary>
        /// Day number and short month name in the invariant culture, so the expected texts do not
        /// depend on the machine's culture.
        /// </summary>
        private static string Day(int daysAgo) => DateTime.Today.AddDays(-daysAgo).ToString("d MMM", CultureInfo.InvariantCulture);

        /// <summary>
        /// Signs in and selects item 2 of navigationTabs before reading the screen text.
        /// </summary>
        private string Dashboard()
        {
            SignIn();
            return Run("item navigationTabs 2", "screen");
        }

        /// <summary>Taps bar <paramref name="n"/> of the shown graph of that class.</summary>
        private string TapBar(string screen, string graph, int n) =>
            Run("item " + Regex.Match(screen, graph + " #(\\d+)").Groups[1].Value + " " + n, "screen");

        /// <summary>
        /// Each part only has to appear somewhere in the screen; the order of the parts is not
        /// checked.
        /// </summary>
        private static void Shows(string screen, params string[] parts)
        {
            foreach (var part in parts)
                Assert.Contains(part, screen);
        }

        [Fact]
        public void DashboardShowsSiteDateAndPagedWidgetsWhoseEditButtonSwitchesToDrivers()
        {
            var screen = Dashboard();
            // These are the defaults after signing in: all sites, the last seven days, and a pager
            // of three widgets that starts on driving events.
            Shows(screen, "#siteText \"" + Res.AllSites + "\"",
                "#dateText \"" + Res.Last7Days + "\"",
                "ViewPager #viewPager items=3 current=0",
                "#toolbarTitle \"" + Res.DrivingEventsTitle + "\"");
            // The details widget only appears after a bar is tapped.
            Assert.DoesNotContain("DrivingEventDetailsWidget", screen);

            // The pool car has no driver: by drivers its acceleration event is left out.
            var drivers = Run("tap widget_header_edit_button", "screen");
            // Compare this with the asset view in the next test, where acceleration counts 2.
            Assert.Contains("[Overspeeding=2, Harsh braking=2, Harsh acceleration=1]", drivers);

            // Moving the pager to item 2 changes the toolbar title to trip duration.
            var duration = Run("item viewPager 2", "screen");
            Shows(duration, "current=2", "#toolbarTitle \"" + Res.AverageTripDurationTitle + "\"");
        }

        [Fact]
        public void DrivingEventsByTypeOpenLabelledDetailsPerAssetWhoseToggleReversesTheOrder()
        {
            var screen = Dashboard();
            // A single series with one bar per event type.
            Assert.Contains("series=1 [Overspeeding=2, Harsh braking=2, Harsh acceleration=2]", screen);

            // Bar 0 is Overspeeding, the first category of the series above.
            var details = TapBar(screen, "DrivingEventsGraph", 0);
            // The labels follow from the bars: Overspeeding gives 2 (its two zeros get none),
            // other events give 1, 2 and 1, and the column sums give 3, 2 and 1.
            Shows(details, "#toolbarTitle \"Overspeeding\"",
                "legend=\"Overspeeding\", \"" + Res.OtherEvents + "\"",
                "[\"Overspeeding\" Van 1=2, Truck 7=0, Car 3=0] [\"" + Res.OtherEvents + "\" Van 1=1, Truck 7=2, Car 3=1]",
                // Bars of 0 get no label, the label series above the stacks shows each column's sum, long names are cut.
                "labels=\"2\", \"1\", \"2\", \"1\", \"3\", \"2\", \"1\" axis=\"Van 1\", \"Truck...\", \"Car 3\"");

            // The sort toggle is found by its current text, Most. After the tap it reads Least and
            // the whole asset list is reversed, ties included.
            var least = Run("tap " + IdOf(details, Res.Most), "screen");
            Shows(least, "\"" + Res.Least + "\"", "[\"Overspeeding\" Car 3=0, Truck 7=0, Van 1=2]");

            // The header's upload button leads from the details back to the graph.
            var back = Run("tap widget_header_upload_button", "screen");
            Assert.Contains("DrivingEventsGraph", back);
            Assert.DoesNotContain("DrivingEventDetailsWidget", back);
        }

        [Fact]
        public void AverageTripDistancePerDayOpensTheDaysDistancePerAsset()
        {
            Dashboard();
            var screen = Run("item viewPager 1", "screen");
            // The seven-day series ends with today's bar, so this checks the last three days.
            Assert.Contains($"{Day(2)}=31, {Day(1)}=18.3, {Day(0)}=10.2]", screen);

            // With seven daily bars ending today, index 6 is today.
            var details = TapBar(screen, "AverageTripDistanceGraph", 6);
            Assert.Contains("series=1 [Van 1=18.5, Truck 7=14.8, Car 3=7.5]", details);
            // The toggle turns the descending order into ascending.
            Assert.Contains("[Car 3=7.5, Truck 7=14.8, Van 1=18.5]", Run("tap " + IdOf(details, Res.Most), "screen"));
        }

        [Fact]
        public void AverageTripDurationPerDayAndPerDriver()
        {
            Dashboard();
            // The edit button switches the duration page from assets to drivers before the day
            // bars are read.
            var screen = Run("item viewPager 2", "tap widget_header_edit_button", "screen");
            Assert.Contains($"{Day(1)}=40, {Day(0)}=40]", screen);

            var details = TapBar(screen, "AverageTripDurationGraph", 6);
            Assert.Contains("series=1 [Alice Brown=70, Ben Carter=50]", details);
            // The title of the details page is the label of the tapped day.
            Assert.Contains("#toolbarTitle \"" + Day(0) + "\"", details);
        }

        [Fact]
        public void ChosenPeriodAndSiteChangeHeaderAndFiguresAndAnEmptyPeriodSaysSo()
        {
            Dashboard();
            // Typing month filters the period list down to two rows.
            var dates = Run("tap dateView", "type editTextSearch month", "screen");
            Assert.Contains("#listviewrows items=2", dates);

            // Typing with no text clears the filter, and row 0 of the full list is Today.
            var today = Run("type editTextSearch", "item listviewrows 0", "screen");
            Shows(today, "#dateText \"" + Res.Today + "\"", "[Harsh braking=2, Harsh acceleration=2, Overspeeding=1]");

            var sites = Run("tap siteView", "screen");
            Assert.Contains("\"South depot\"", sites);
            var south = Run("item listView 2", "screen");
            Shows(south, "#siteText \"South depot\"", "[Harsh acceleration=1]");

            // The list opens without a filter. The site stays South depot, and for yesterday there
            // is nothing to chart, so the no-data text takes the chart's place.
            var empty = Run("tap dateView", "item listviewrows 1", "screen");
            Shows(empty, "#dateText \"" + Res.Yesterday + "\"", "\"" + Res.NoGraphData + "\"");
            Assert.DoesNotContain("RadCartesianChartView", empty);
        }

        [Fact]
        public void UnknownEventTypeOrMeasureIsNotFoundAndABadQueryIsRefused()
        {
            SignIn();
            // This goes straight to the server rather than through the app: it logs in as the demo
            // user and sends that token as a bearer header, with the base address taken from the
            // app's settings.
            var http = new HttpClient { BaseAddress = new Uri(Mvx.IoCProvider.Resolve<IUserSettings>().ServerUrl.TrimEnd('/') + "/api/") };
            var login = http.PostAsJsonAsync("auth/login", new { userName = "demo", password = "demo123" }).Result;
            http.DefaultRequestHeaders.Authorization = new("Bearer", JsonDocument.Parse(login.Content.ReadAsStringAsync().Result).RootElement.GetProperty("token").GetString());
            // Local helper that GETs a path under dashboard/ and returns only its status code.
            HttpStatusCode Status(string path) => http.GetAsync("dashboard/" + path).Result.StatusCode;

            // Event type 1 is found but 99 is not, and an unknown measure path is not found
            // either; a bad range, entity or day bounds is refused as a bad request.
            Assert.Equal(HttpStatusCode.OK, Status("driving-events/1?range=Today&siteId=0&entity=Assets"));
            Assert.Equal(HttpStatusCode.NotFound, Status("driving-events/99?range=Today&siteId=0&entity=Assets"));
            Assert.Equal(HttpStatusCode.NotFound, Status("trip-speed?range=Today&siteId=0&entity=Assets"));
            Assert.Equal(HttpStatusCode.BadRequest, Status("trip-distance?range=Someday&siteId=0&entity=Assets"));
            Assert.Equal(HttpStatusCode.BadRequest, Status("trip-distance/details?range=Today&siteId=0&entity=Trucks"));
            Assert.Equal(HttpStatusCode.BadRequest, Status("driving-events?range=Today&siteId=0&entity=Assets&dayStart=soon&dayEnd=later"));
        }
    }
}
