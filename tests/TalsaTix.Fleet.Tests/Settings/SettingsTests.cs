/*
 * Exercises the settings area against the running device: the selections and organisation screens
 * decide which rows the fleet list shows, and regional settings keep the measurement unit and
 * change how trips format their units. Direct service calls check that the server answers bad
 * input with specific HTTP status codes, and the profile picture is cropped and shown, or kept
 * while the trial has expired. Each class derives from DeviceTest, so each test signs in on a
 * fresh device, and the subscription state is reset when the test is disposed.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using FleetServer;
using MvvmCross;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Tests.Start;
using Xunit;

namespace TalsaTix.Fleet.Tests.Settings
{
    public class SelectionsTests : DeviceTest
    {
        [Fact]
        public void UncheckedAssetIsLeftOutOfTheFleetList()
        {
            SignIn();
            // Unchecking the third entry of the asset selection removes Truck 7 from the fleet
            // list.
            Run("item navigationTabs 3", "tap 0", "item lstSelection 1", "item listView 2", "back");
            Assert.Contains("#selectionName \"Alice Brown\"", Run("item lstSelection 2", "screen"));
            Run("back", "back");

            var fleet = Run("screen");
            // Four seeded rows less the unchecked one.
            Assert.Contains("#listview items=3", fleet);
            Assert.Contains("\"Van 1\"", fleet);
            Assert.DoesNotContain("\"Truck 7\"", fleet);
        }

        [Fact]
        public void OrganisationListSwitchesOrganisation()
        {
            SignIn();
            // The second organisation in the list replaces the first one's fleet.
            Run("item navigationTabs 3", "tap 0", "item lstSelection 0", "item lvDevices 1", "back", "back");

            var fleet = Run("screen");
            Assert.Contains("\"Tug 2\"", fleet);
            Assert.DoesNotContain("\"Van 1\"", fleet);
            // The menu tab then shows the newly chosen organisation's name.
            Assert.Contains("\"Harbour Haulage\"", Run("item navigationTabs 3", "screen"));
        }
    }

    public class RegionalSettingsTests : DeviceTest
    {
        [Fact]
        public void MeasurementUnitChangeIsKeptAndChangesTheUnitsShown()
        {
            SignIn();
            Run("item navigationTabs 3", "tap 7", "tap regional_settings_tab", "tap measurementUnitsContainer", "item measurementUnitList 1");
            // The chosen unit shows on the regional tab at once.
            Assert.Contains("\"Imperial (miles)\"", Run("screen"));

            // Reopening the tab after leaving it proves the choice was kept.
            var reopened = Run("back", "item navigationTabs 3", "tap 7", "tap regional_settings_tab", "screen");
            Assert.Contains("\"Imperial (miles)\"", reopened);
            // The expected strings are the imperial forms of these values: 16.09344 / 1.609344 =
            // 10 miles and 80.4672 / 1.609344 = 50 mph.
            var trip = new TripViewModel(new TripDto { DistanceKm = 16.09344, MaxSpeed = 80.4672 });
            Assert.Equal("10 mi", trip.DisplayDistance);
            Assert.Equal("50 mph", trip.DisplayMaxSpeed);
        }

        [Fact]
        public void PersonalDetailsShowTheAccount()
        {
            SignIn();
            var details = Run("item navigationTabs 3", "tap 7", "screen");

            Assert.Contains("#profileFullName \"Dana Demo\"", details);
            Assert.Contains("#profileOrganisationName \"Demo Logistics\"", details);
            // Regional content stays out of the dump until its tab is tapped.
            Assert.DoesNotContain("#regional_settings_content", details);
        }

        [Fact]
        public void ServerRefusesUnknownValuesAndOrganisations()
        {
            SignIn();
            // The currency code is the one value the server should refuse, which yields
            // BadRequest.
            var settings = new SettingsDto { LanguageCode = "en", CountryCode = "GB", CurrencyCode = "XYZ", MapRefreshRateSeconds = 30 };

            Assert.Equal(HttpStatusCode.BadRequest, Status(() => Mvx.IoCProvider.Resolve<ISettingsService>().SaveSettingsAsync(settings)));
            Assert.Equal(HttpStatusCode.NotFound, Status(() => Mvx.IoCProvider.Resolve<IAuthService>().SelectOrganisationAsync(99)));
            // The demo trial is still expired here, so saving a picture answers PaymentRequired.
            Assert.Equal(HttpStatusCode.PaymentRequired, Status(() => Mvx.IoCProvider.Resolve<IAuthService>().SaveProfilePictureAsync(new byte[] { 0x89, 0x50, 0x4E, 0x47 })));
        }

        /// <summary>
        /// ContinueWith runs whether the call fails or not; on success the inner exception is null
        /// and Assert.IsType fails, as it does for any exception other than ApiException.
        /// </summary>
        private static HttpStatusCode Status(Func<Task> call) =>
            Assert.IsType<ApiException>(Task.Run(call).ContinueWith(t => t.Exception?.InnerException).Result).StatusCode;
    }

    public class ProfilePictureTests : DeviceTest
    {
        [Fact]
        public void PictureIsChosenCroppedAndShown()
        {
            // Set before signing in; DeviceTest.Dispose resets it afterwards.
            FleetServerApp.SetSubscriptionState("demo", "Licensed");
            SignIn();
            var crop = Run("item navigationTabs 3", "tap 7", "tap profilePicture", "screen");
            // The crop view first holds the chosen picture at its full 64x48 size.
            Assert.Contains("CropImageView #cropImageView bitmap=64x48", crop);

            Assert.Contains("#profilePicture bitmap=24x24", Run("tap ccmiCrop", "screen"));
            // After cropping, the menu tab's image shows the same 24x24 picture.
            Assert.Contains("ImageView bitmap=24x24", Run("back", "item navigationTabs 3", "screen"));
        }

        [Fact]
        public void ExpiredTrialKeepsThePicture()
        {
            SignIn();
            var shown = Run("item navigationTabs 3", "tap 7", "tap profilePicture", "tap ccmiCrop");

            // The refusal comes back as a toast in the crop tap's own output.
            Assert.Contains("Toast \"Your trial or subscription has expired: changes are not possible.\"", shown);
            // The earlier 1x1 picture is kept.
            Assert.Contains("#profilePicture bitmap=1x1", Run("screen"));
        }
    }
}
