// A favourite's trips by day with show more and sub-trips; the trip on the map, its events, an event's
// video and the edit of its classification, driven by the host's commands.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using FleetServer;
using MvvmCross;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.Services.Requests;
using TalsaTix.Fleet.Tests.Start;
using Xunit;
using Res = TalsaTix.Fleet.Language.Resources;

namespace TalsaTix.Fleet.Tests.Trips
{
    /// <summary>
    /// Each test drives the app through Run command strings and asserts against the text screen
    /// dump that Run returns, so expected strings must match that dump's exact formatting.
    /// </summary>
    public class TripsTests : DeviceTest
    {
        /// <summary>Signs in with the state this test's own call sets and opens the first driver's trips.</summary>
        private string OpenDriverTrips()
        {
            SignInLicensed();
            // Opening the first driver depends on the sign-in having just finished. The returned
            // dump is the trips list as first shown, before any scrolling.
            return Run("tap driversTab", "item listview 0", "screen");
        }

        /// <summary>
        /// Reads the item count that the dump prints for the trips list, e.g. "#list_fav_details
        /// items=14" gives 14. If the marker is missing, the group value is empty and int.Parse
        /// throws a FormatException.
        /// </summary>
        private static int Rows(string screen) => int.Parse(Regex.Match(screen, "#list_fav_details items=(\\d+)").Groups[1].Value);

        [Fact]
        public void TripsShowByDayNewestFirstWithShowMoreAndSubTrips()
        {
            var trips = OpenDriverTrips();
            // The date header is built with the test process's current culture, so it must format
            // dates the same way as the app.
            Assert.Contains("TextView #list_trip_header_text \"" + DateTime.Today.ToString("ddd, dd MMMM yyyy") + "\"", trips);
            var first = trips.IndexOf("#trip_distance \"6.1 km\"");
            // IndexOf returns -1 when the text is absent. So this checks both that the 6.1 km trip
            // is present and that it comes before the 12.4 km trip. If the 12.4 km trip is
            // missing, the comparison with -1 fails.
            Assert.True(first > 0 && first < trips.IndexOf("#trip_distance \"12.4 km\""));
            Assert.Contains("TextView #trip_duration \"30m 00s\"", trips);
            Assert.Contains("TextView #subTripsCount \"2 sub trips\"", trips);
            Assert.Contains("TextView #associated_driver_name \"Van 1\"", trips);

            var more = Run("scroll list_fav_details 10", "scroll list_fav_details 0", "screen");
            // The count after scrolling down and back must exceed the first count, so the scroll
            // has to add rows to the list.
            Assert.True(Rows(more) > Rows(trips));
            // The first tap drops two rows and the second tap restores them. The second assertion
            // depends on the state left by the first tap.
            Assert.Equal(Rows(more) - 2, Rows(Run("tap btnTripNonEditable", "screen")));
            Assert.Equal(Rows(more), Rows(Run("tap btnTripNonEditable", "screen")));

            var legs = Run("tap subTrips", "screen");
            Assert.Contains("#page_title \"" + Res.SubTripsTitle + "\"", legs);
            Assert.Contains("TextView #subtripEndAddress \"Buckingham Palace Road, London\"", legs);
            Assert.Contains("TextView #subtripStartAddress \"Buckingham Palace Road, London\"", legs);
            Assert.Contains("TextView #subtripDistance \"2.9 km\"", legs);
        }

        [Fact]
        public void TripMapEventsVideoAndEditedClassification()
        {
            OpenDriverTrips();
            var map = Run("tap trip_details", "screen");
            Assert.Contains("markers=3 (51.5072,-0.1276) (51.5072,-0.1276) (51.5045,-0.1265) polylines=1 [(51.5072,-0.1276) (51.5010,-0.1420) (51.5072,-0.1276)]", map);
            var trip = Run("item map 0", "screen");
            Assert.Contains("TextView #fragment_route_item_driver_km \"6.1 km\"", trip);
            // The embedded newline and indentation require the speed line to follow the odometer
            // line directly in the dump's layout.
            Assert.Contains("TextView #fragment_route_item_odometer \"48216.6 km\"\n          TextView #fragment_route_item_speed \"48 km/h\"", trip);
            var detail = Run("item map 2", "screen");
            Assert.Contains("TextView #DocEye_Text_View \"Harsh braking\"", detail);
            Assert.Contains("TextView #Vehicle_Driver_Rob_Button \"Whitehall, London\"", detail);

            // The two backs leave the map event detail and the map to return to the trip page
            // before its events open.
            var events = Run("back", "back", "tap trip_events", "screen");
            Assert.Contains("TextView #tripEventValue \"0.45 g\"", events);
            Assert.Contains("VideoView #videoView1 video=https://video.example.com/events/5002.mp4 playing", Run("item list_item_event 0", "screen"));

            // Index 1 picks the second classification entry, which the next assertion expects to
            // read "Private".
            var edit = Run("back", "back", "tap edit_trip", "tap recordTripClassificationType", "item classificationList 1", "screen");
            Assert.Contains("TextView #readonlyTextView \"Private\"", edit);
            Assert.Contains("#edittrip_container", edit);
            var saved = Run("tap appbarButtonRight1", "screen");
            Assert.Contains("#page_title \"Alice Brown\"", saved);
            // Split returns the text after each occurrence of the section marker, and [1] is the
            // text after the first one. If the marker is missing, indexing throws.
            Assert.StartsWith("\"Private\"", saved.Split("#trip_classification_section_name ")[1]);
            Run("tap trip_details", "item map 0");
            // The share intent is searched in both the tap output and the next screen dump.
            Assert.Contains("Intent android.intent.action.CHOOSER", Run("tap fragment_route_item_share_button") + Run("screen"));
        }

        [Fact]
        public void UnsavedEditAsksBeforeLeavingAndTrialExpiredSaveIsRefused()
        {
            OpenDriverTrips();
            // Changing the server's subscription state after sign-in makes the later save in this
            // test reach the refusal path.
            FleetServerApp.SetSubscriptionState("demo", null);
            var asked = Run("tap edit_trip", "type recordCommentsEdit late", "back", "screen");
            Assert.Contains("TextView #message \"" + Res.DiscardChanges + "\"", asked);

            // button2 closes the discard prompt and stays on the edit screen, so the next save is
            // still attempted there.
            Run("tap button2");
            var refused = Run("tap appbarButtonRight1") + Run("screen");
            Assert.Contains(Res.SubscriptionWriteRefused, refused);
            Assert.Contains("#page_title \"" + Res.EditTripTitle + "\"", refused);
            // After back, button1 accepts the prompt and leaves to the driver's page.
            Assert.Contains("#page_title \"Alice Brown\"", Run("back", "tap button1", "screen"));
        }

        [Fact]
        public void ServerAnswersUnknownIdsAndUnknownClassification()
        {
            OpenDriverTrips();
            // These calls go straight to the service from the MvvmCross container, without the
            // screens, and block on Result.
            var trips = Mvx.IoCProvider.Resolve<ITripService>();
            Assert.Equal(2, trips.GetSubTripsAsync(1002).Result.Count);
            Assert.Equal(1, trips.GetSubTripsAsync(1002).Result.Single(t => t.Id == 1012).NumberOfEvents);

            // GetAwaiter().GetResult() rethrows the task's own exception rather than an
            // AggregateException, so the cast below sees ApiException directly.
            Exception Failure(Func<System.Threading.Tasks.Task> call) => Assert.ThrowsAny<Exception>(() => call().GetAwaiter().GetResult());
            Assert.Equal(System.Net.HttpStatusCode.NotFound, ((ApiException)Failure(() => trips.GetEventAsync(9999))).StatusCode);
            Assert.Equal(System.Net.HttpStatusCode.NotFound, ((ApiException)Failure(() => trips.GetTripsAsync(999, true, 0, 20))).StatusCode);
            // Classification 99 is rejected with BadRequest, while id 1 below saves and comes back
            // named "Business".
            Assert.Equal(System.Net.HttpStatusCode.BadRequest, ((ApiException)Failure(() => trips.UpdateTripAsync(1001, new TripUpdateRequest { ClassificationId = 99 }))).StatusCode);
            Assert.Equal("Business", trips.UpdateTripAsync(1001, new TripUpdateRequest { ClassificationId = 1, Comments = "ok" }).Result.ClassificationName);
        }
    }
}
