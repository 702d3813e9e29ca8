// The notifications list and detail, push messages with both badges, the notification rules list and editor.
using System;
using System.IO;
using System.Text.RegularExpressions;
using FleetServer;
using MvvmCross;
using TalsaTix.Fleet.Data.Settings;
using TalsaTix.Fleet.Tests.Start;
using Xunit;
using Res = TalsaTix.Fleet.Language.Resources;

namespace TalsaTix.Fleet.Tests.Notifications
{
    /// <summary>
    /// Several checks read standard error through ErrorsOf, since binding and push failures do not
    /// reach the screen dump.
    /// </summary>
    public class NotificationsTests : DeviceTest
    {
        /// <summary>What the app wrote to standard error while <paramref name="action"/> ran.</summary>
        private static string ErrorsOf(Action action)
        {
            // The writer gathers everything written to Console.Error while the action runs.
            var errors = new StringWriter();
            var stderr = Console.Error;
            Console.SetError(errors);
            try
            {
                action();
            }
            finally
            {
                // Restored in finally so a throwing action cannot leave later output going to this
                // discarded writer.
                Console.SetError(stderr);
            }
            return errors.ToString();
        }

        [Fact]
        public void TappingANotificationShowsItsDetailAndMarksItRead()
        {
            SignIn();
            // Tab 1 is the notifications list, seeded with three entries.
            Assert.Contains("#listView items=3", Run("item navigationTabs 1", "screen"));

            // Opening the first notification marks it read, and the tap's own output reports the
            // icon badge dropping to 1.
            Assert.Contains("App icon badge 1", Run("item listView 0"));
            var detail = Run("screen");
            Assert.Contains("#notificationEventName \"Harsh braking\"", detail);
            Assert.Contains("#notificationAddress \"Regent Street, London\"", detail);
            var map = Run("tap notificationShowOnMap", "screen");
            Assert.Contains("MvxBindingMapView #map", map);
            Assert.Contains("#page_title \"Truck 7\"", map);
            Assert.Contains("#page_title \"Truck 7\"", Run("back", "tap notificationShowAsset", "screen"));
            // One "back" leaves the asset page for the detail; the next Run's "back" returns to
            // the list.
            Run("back");

            var list = Run("back", "screen");
            Assert.Contains("#notificationCount \"1\"", list);
            // Assert.Single fails unless exactly one row still carries the unread halo.
            Assert.Single(Regex.Matches(list, "src=halo_unread"));
        }

        [Fact]
        public void PushRaisesBothBadgesAndItsTapOpensTheListWithTheNewNotification()
        {
            SignIn();

            // The push command takes the alert text, the badge number and the notification's JSON
            // arguments.
            var pushed = Run("push alert=Car 3: Overspeeding badge=3 args={\"eventName\":\"Overspeeding\",\"address\":\"Mall, London\",\"primaryName\":\"Car 3\"}");
            Assert.Contains("Notification \"Car 3\" \"Overspeeding\"", pushed);
            Assert.Contains("App icon badge 3", pushed);
            // "notification 0" taps the first system notification that the push raised.
            var screen = Run("notification 0", "screen");
            Assert.Contains("#page_title \"" + Res.NotificationsTitle + "\"", screen);
            Assert.Contains("#notificationCount \"3\"", screen);
            // Three seeded notifications plus the pushed one.
            Assert.Contains("#listView items=4", screen);
            Assert.Contains("#address \"Mall, London\"", screen);

            // The body starts after the colon, with or without a space.
            Assert.Contains("Notification \"Van 1\" \"Harsh braking\"", Run("push alert=Van 1:Harsh braking badge=4 args={\"eventName\":\"Harsh braking\",\"primaryName\":\"Van 1\"}"));
        }

        [Fact]
        public void NoNotificationOfTheChosenEventsShowsTheEmptyView()
        {
            SignIn();
            // These selection steps change the chosen events, so that none of the seeded
            // notifications matches them, as the test name states.
            Run("item navigationTabs 3", "tap 0", "item lstSelection 4", "item listView 0", "item listView 3", "back", "back");
            // Initialised here because the lambda below assigns it.
            var screen = "";
            var errors = ErrorsOf(() => screen = Run("item navigationTabs 1", "screen"));

            Assert.Contains("#viewHeaderTitle \"" + Res.NoNotificationsTitle + "\"", screen);
            // Every view the screen binds is found, its titles among them.
            Assert.DoesNotContain("MvxBind", errors);
        }

        [Fact]
        public void PushesAfterTheListWasLeftForADetailReachOnlyTheListShownAgain()
        {
            SignIn();
            // Opening a detail and going back leaves the notifications list behind once before the
            // pushes arrive.
            Run("item navigationTabs 1", "item listView 1", "back");
            var errors = ErrorsOf(() => Run("push alert=Car 3: Ignition off badge=2 args={\"eventName\":\"Ignition off\",\"primaryName\":\"Car 3\"}",
                "item navigationTabs 0",
                "push alert=Van 1: Harsh braking badge=3 args={\"eventName\":\"Harsh braking\",\"primaryName\":\"Van 1\"}",
                "notification 0"));

            var screen = Run("screen");
            // Three seeded notifications plus both pushes; the count follows the last push's badge
            // of 3.
            Assert.Contains("#listView items=5", screen);
            Assert.Contains("#notificationCount \"3\"", screen);
            // Standard error must not report any failure from delivering the pushes.
            Assert.DoesNotContain("failed", errors);
        }

        [Fact]
        public void RulesListOpensARuleWithItsSelectionsAndSaveIsRefusedWhileTrialExpired()
        {
            SignIn();
            // Menu entry 2 opens the rules list, which has two seeded rules.
            var rules = Run("item navigationTabs 3", "tap 2", "screen");
            Assert.Contains("#listView items=2", rules);
            Assert.Contains("#notificationEvents \"Harsh braking, Harsh acceleration, Enters a location\"", rules);

            var editor = Run("item listView 1", "screen");
            Assert.Contains("\"Depot watch\" hint=", editor);
            Assert.Contains("#readonlyTextView \"2 selected\"", editor);
            Assert.Contains("#readonlyTextView \"2 locations\"", editor);
            // The location selection screen shows the same count as the editor's summary.
            Assert.Contains("#count_display \"2 selected\"", Run("tap notificationLocationEntrySelection", "screen"));
            Run("back");
            // The typed name changes the rule, and its save is refused while the trial has
            // expired.
            Assert.Contains(Res.SubscriptionWriteRefused, Run("type ruleName Late", "tap appbarButtonRight1"));
            // Leaving with the unsaved change asks whether to discard it.
            Assert.Contains(Res.DiscardChanges, Run("back", "screen"));
        }

        [Fact]
        public void NewRuleNeedsItsFieldsAndIsSavedAndListedWithWritesAllowed()
        {
            SignInLicensed();
            // The second app bar button starts a new, empty rule.
            Run("item navigationTabs 3", "tap 2", "tap appbarButtonRight2");
            // Saving the empty rule reports both a missing field and missing assets or drivers.
            var refused = Run("tap appbarButtonRight1", "screen");
            Assert.Contains(Res.FieldRequired, refused);
            Assert.Contains(Res.AssetsOrDriversRequired, refused);

            // Each selection screen is confirmed with the first app bar button; the final tap at
            // 277 saves the rule itself.
            Run("type ruleName Late deliveries", "tap selectAssets", "item listView 0", "tap appbarButtonRight1",
                "tap notificationRuleEventsSelection", "item listView 1", "tap appbarButtonRight1");
            Assert.Contains(Res.SavedMessage, Run("tap appbarButtonRight1"));
            var list = Run("screen");
            Assert.Contains("#listView items=3", list);
            Assert.Contains("#notificationRuleTitle \"Late deliveries\"", list);

            // The new rule is the third row; the second app bar button deletes it, and button1
            // confirms the dialog.
            Run("tap appbarButtonRight1", "item listView 2", "tap appbarButtonRight2", "tap button1");
            Assert.Contains("#listView items=2", Run("screen"));
        }

        [Fact]
        public void FailedDeviceRegistrationLeavesTheUserSignedOut()
        {
            var settings = Mvx.IoCProvider.Resolve<IUserSettings>();
            // A blank device token makes device registration fail, so sign-in reports failure even
            // with the right password.
            settings.DeviceToken = " ";
            SignIn();

            Assert.Contains(Res.LoginFailed, Run("screen"));
            Assert.StartsWith("LoginActivity", Run("tap button1", "screen"));
            // The failed registration must also leave the stored login state false.
            Assert.False(settings.IsLoggedIn);
        }
    }
}
