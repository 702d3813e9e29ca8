// The fleet list, its rows and icons, the barcode scan, the asset detail's header
// and the map with its marker overlay and trail, driven by the host's commands.
using System.Collections.Generic;
using FleetServer;
using MvvmCross;
using TalsaTix.Fleet.Data.Settings;
using TalsaTix.Fleet.Tests.Start;
using Xunit;
using Res = TalsaTix.Fleet.Language.Resources;

namespace TalsaTix.Fleet.Tests.Fleet
{
    /// <summary>
    /// xUnit creates a new instance for each Fact, so through DeviceTest each test starts its own
    /// device and signs in again; nothing carries over from one test to the next except the shared
    /// static state that DeviceTest resets.
    /// </summary>
    public class FleetTests : DeviceTest
    {
        [Fact]
        public void FleetListSwitchesBetweenAssetsAndDriversAndFilters()
        {
            SignIn();
            // Run returns only the output of its last command, so each check ends with "screen" to
            // get the view dump.
            var assets = Run("screen");
            Assert.Contains("TextView #favouriteName \"Truck 7\"", assets);
            Assert.Contains("TextView #favouriteAddress \"Oxford Circus, London\"", assets);

            var drivers = Run("tap driversTab", "screen");
            Assert.Contains("TextView #favouriteName \"Alice Brown\"", drivers);
            Assert.Contains("TextView #favouriteAddress \"Trafalgar Square, London\"", drivers);
            // The drivers tab replaces the asset rows rather than adding to them, so no asset name
            // may remain.
            Assert.DoesNotContain("Truck 7", drivers);

            // The assets tab is tapped back before typing, so the search filters assets; only one
            // of the four seeded rows contains "van".
            var vans = Run("tap assetsTab", "type txt_search van", "screen");
            Assert.Contains("MvxListView #listview items=1", vans);
            Assert.Contains("\"Van 1\"", vans);
        }

        [Fact]
        public void ListRowsShowSubscriptionHeaderAndSvgIconsInTheirColours()
        {
            SignIn();
            var screen = Run("screen");

            Assert.Contains("MvxListView #listview items=4", screen);
            // The trailing newline makes the title exactly "Tracking Basic" rather than a longer
            // text starting with it.
            Assert.Contains("TextView #title \"Tracking Basic\"\n", screen);
            Assert.Contains("TextView #dollarSignForSubscription \"#2\"", screen);
            Assert.Contains("ImageView #favourite_icon picture=Icons/van.svg colours=#FF1F6FD1", screen);
            // Each icon is matched together with its own colour, so two icons with swapped colours
            // would fail.
            Assert.Contains("ImageView #favourite_icon picture=Icons/truck.svg colours=#FFD62D2D", screen);
        }

        [Fact]
        public void LightAccountSeesTheSubscriptionBanner()
        {
            // A second seeded account, signed in through SignIn's parameters instead of the demo
            // defaults.
            SignIn("light@example.com", "light123");
            var screen = Run("screen");

            Assert.Contains("TextView #sbTopText \"" + Res.SubscriptionTrialExpired + "\"", screen);
            Assert.Contains("TextView #sbBottomText \"" + Res.SubscriptionContact + "\"", screen);
            // For this account the banner takes the place of the tabs, which are missing from the
            // dump.
            Assert.DoesNotContain("#assetsTab", screen);
        }

        [Fact]
        public void ScannedBarcodeOpensItsAssetAndAnUnknownOneIsNotFound()
        {
            SignInLicensed();

            // An unknown registration leaves the page title on the fleet list instead of opening
            // an asset.
            Assert.Contains("#page_title \"Fleet\"", Run("tap scanButton", "scan ZZ99 ZZZ", "screen"));
            // The output of "scan short" is never checked; only the final screen is, after the
            // scanner is opened again and a known registration is read.
            var detail = Run("scan short", "tap scanButton", "scan DL17 TRK", "screen");
            Assert.Contains("#page_title \"Truck 7\"", detail);
        }

        [Fact]
        public void TrialExpiredAccountCannotOpenAssetsScanOrAddOne()
        {
            SignIn();
            // Plain SignIn leaves the trial expired, so neither a row tap nor a scan moves off the
            // fleet page.
            Assert.Contains("#page_title \"Fleet\"", Run("item listview 0", "tap scanButton", "screen"));

            // The settings object is shared static state, so the finally block restores an empty
            // selection; without it, later tests would start with the unmatched id.
            var settings = Mvx.IoCProvider.Resolve<IUserSettings>();
            try
            {
                // Id 999 matches no seeded asset, so after the refresh the empty view replaces the
                // list.
                settings.SelectedAssetIds = new List<long> { 999 };
                var empty = Run("tap pull_refresher", "screen");
                Assert.Contains("TextView #addAssetsTitle \"" + Res.NoVehicles + "\"", empty);
                Assert.DoesNotContain("#listview", empty);
                // This Run has no "screen", so the refusal is looked for in the tap's own output.
                Assert.Contains(Res.SubscriptionWriteRefused, Run("tap addFavText"));
            }
            finally
            {
                settings.SelectedAssetIds = new List<long>();
            }
        }

        [Fact]
        public void DetailHeaderShowsStatusOpensDriverAndCostsForTheAsset()
        {
            SignInLicensed();
            var header = Run("item listview 0", "screen");

            Assert.Contains("TextView #tv_profile_name \"Van 1\"", header);
            Assert.Contains("MvxCachedImageView #img_fav_imagestatus src=icCarMoving", header);
            Assert.Contains("TextView #tv_fav_maxspeed \"64 km/h\"", header);
            Assert.Contains("TextView #tv_direction \"E\"", header);
            // The associated driver opens as its own page, titled with the driver's name.
            Assert.Contains("#page_title \"Alice Brown\"", Run("tap ll_associate", "screen"));

            // "back" returns to the asset detail before the costs button is tapped; the costs form
            // opens with this asset already filled in and read-only.
            var costs = Run("back", "tap btn_costs", "screen");
            Assert.Contains("#page_title \"" + Res.CostsTitle + "\"", costs);
            Assert.Contains("TextView #readonlyTextView \"Van 1\"", costs);
        }

        [Fact]
        public void ShowMapPlacesTheMarkerWhoseOverlayDrawsTheTrail()
        {
            SignInLicensed();
            var map = Run("item listview 0", "tap ll_background_status", "screen");
            // The \S* after the colour lets further picture attributes follow inside the brackets;
            // the camera must be centred on the single marker's position, and no trail is drawn
            // yet.
            Assert.Matches(@"#map markers=1 \(51\.5072,-0\.1276\)\[picture=Icons/van\.svg colours=#FF1F6FD1\S*\] polylines=0 camera=\(51\.5072,-0\.1276\)", map);

            // Selecting marker 0 opens its overlay, and the follow tap switches its icon to the
            // followed state.
            var overlay = Run("item map 0", "tap followImageView", "screen");
            Assert.Contains("TextView #nameText \"Van 1\"", overlay);
            Assert.Contains("ImageView #followImageView src=btn_followed", overlay);

            var trail = Run("tap LastSeenButton", "screen");
            // The six trail points must appear in exactly this order, repeated positions included.
            Assert.Contains("polylines=1 [(51.5390,-0.1426) (51.5230,-0.1350) (51.5072,-0.1276) (51.5072,-0.1276) (51.5010,-0.1420) (51.5072,-0.1276)]", trail);
            // The newline and indentation require the speed line to follow the typename line
            // directly in the dump.
            Assert.Contains("TextView #typename \"S\"\n        TextView #speed \"68 km/h\"", Run("item map 2", "screen"));
            Assert.Contains("Intent android.intent.action.CHOOSER", Run("tap shareIcon"));
            // A tap on the map itself closes the overlay.
            Assert.DoesNotContain("#nameText", Run("tap map", "screen"));

            var tools = Run("tap appbarButtonRight1", "tap mapTypeToggle2", "tap RegistrationNumber", "tap Speed", "tap FleetNumber", "screen");
            Assert.Contains("ToggleButton #mapTypeToggle2 \"Satellite\" checked", tools);
            Assert.Contains("CheckBox #Speed \"Speed\" checked", tools);
            // The newline straight after the label shows that no "checked" follows, although the
            // box was tapped.
            Assert.Contains("CheckBox #FleetNumber \"Fleet number\"\n", tools);

            // A refused location leaves the map's position off.
            var permissions = Plugin.Permissions.PermissionsImplementation.Current;
            // The permission statuses are static; the finally block clears them so later tests
            // never see the denied override.
            permissions.Statuses[Plugin.Permissions.Abstractions.Permission.LocationWhenInUse] = Plugin.Permissions.Abstractions.PermissionStatus.Denied;
            try
            {
                Run("tap togglePosition", "tap button1", "tap button2", "back");
            }
            finally
            {
                permissions.Statuses.Clear();
            }
            // Again the newline shows the position toggle is not checked after the denied request.
            Assert.Contains("ToggleButton #togglePosition\n", Run("tap appbarButtonRight1", "screen"));

            // "back" leaves the tools, marker 0 reopens its overlay, and the watch button opens a
            // new rule with the asset's name filled in.
            var rule = Run("back", "item map 0", "tap watchButton", "screen");
            Assert.Contains("#page_title \"" + Res.NewNotificationRule + "\"", rule);
            Assert.Contains("EditText #TalsaTixTextView \"Van 1\"", rule);
        }
    }
}
