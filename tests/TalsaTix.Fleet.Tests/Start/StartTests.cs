// Start, sign-in and the main container: the program starts on the host in-process against the fleet server
// replacement on a free port, and is driven only by the host's commands.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using AndroidHost;
using FleetServer;
using Xunit;
using Res = TalsaTix.Fleet.Language.Resources;

namespace TalsaTix.Fleet.Tests.Start
{
    /// <summary>The device tests share static state (IoC, the UI queue, the server's subscription states): one at a time, alone.</summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class DeviceCollection
    {
        /// <summary>
        /// Both the collection definition and the Collection attribute use this constant, so they
        /// cannot drift apart.
        /// </summary>
        public const string Name = "Device";
    }

    /// <summary>
    /// Every derived test class joins this one collection, so none runs in parallel with another.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public abstract class DeviceTest : IDisposable
    {
        /// <summary>
        /// Each test instance owns its own device, started in the constructor and disposed
        /// afterwards.
        /// </summary>
        private readonly Device _device = new Device();

        protected DeviceTest()
        {
            // Port 0 lets the system choose a free port for the server.
            _device.Start("http://127.0.0.1:0");
        }

        /// <summary>Runs the commands in order and returns the last one's output.</summary>
        protected string Run(params string[] commands)
        {
            // With no commands the result is an empty string.
            var output = "";
            foreach (var command in commands)
                output = _device.Run(command);
            return output;
        }

        /// <summary>
        /// Returns the login tap's own output, not a screen dump; the defaults are the seeded demo
        /// account.
        /// </summary>
        protected string SignIn(string user = "demo", string password = "demo123") =>
            Run("type userNameInput " + user, "type passwordInput " + password, "tap loginButton");

        /// <summary>What lies behind the subscription check: the state this test's own call sets.</summary>
        protected string SignInLicensed()
        {
            // Set before signing in so the app sees the licensed state; Dispose sets it back to
            // null.
            FleetServerApp.SetSubscriptionState("demo", "Licensed");
            return SignIn();
        }

        /// <summary>The id of the view showing exactly <paramref name="text"/>.</summary>
        protected static string IdOf(string screen, string text) =>
            Regex.Match(screen.Split('\n').FirstOrDefault(l => l.EndsWith("\"" + text + "\"")) ?? "", "#(\\S+)").Groups[1].Value;

        public void Dispose()
        {
            // The device is stopped first, and then the subscription state is reset, so the next
            // test starts from the default.
            _device.Dispose();
            // Null clears this test's override of the demo account's subscription state.
            FleetServerApp.SetSubscriptionState("demo", null);
        }
    }

    public class StartTests : DeviceTest
    {
        [Fact]
        public void StartShowsSignIn()
        {
            // Without signing in, the first screen is the login activity.
            var screen = Run("screen");

            Assert.StartsWith("LoginActivity", screen);
            Assert.Contains("#userNameInput", screen);
            Assert.Contains("#passwordInput", screen);
            Assert.Contains("#loginButton", screen);
        }
    }

    public class SignInTests : DeviceTest
    {
        [Fact]
        public void SeedUserReachesMainContainerThroughFirstLogin()
        {
            var shown = SignIn();

            // Both activity lines must appear, in this order, in the login tap's output.
            Assert.Contains("Activity FirstLoginActivity\nActivity NavigationActivity", shown);
            Assert.StartsWith("NavigationActivity", Run("screen"));
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            SignIn("demo", "wrong");
            var screen = Run("screen");

            Assert.StartsWith("LoginActivity", screen);
            Assert.Contains(Res.LoginFailed, screen);
        }

        [Fact]
        public void ForgotPasswordAcceptsKnownUserAndRefusesUnknown()
        {
            // An unknown user is refused, and the forgot-password screen stays open.
            var refused = Run("tap forgotPasswordButton", "type userNameInput nobody", "tap sendEmailButton");
            Assert.Contains(Res.NotFoundError, refused);
            Assert.StartsWith("ForgotPasswordActivity", Run("screen"));

            var accepted = Run("type userNameInput demo", "tap sendEmailButton", "screen");
            Assert.Contains(Res.ForgotPasswordSent, accepted);
            // button1 closes the confirmation dialog and returns to login.
            Assert.StartsWith("LoginActivity", Run("tap button1", "screen"));
        }

        [Fact]
        public void TermsShowTheTermsText()
        {
            var screen = Run("tap termsButton", "screen");

            Assert.StartsWith("TermsActivity", screen);
            // The dump writes newlines inside texts as a literal backslash and n.
            Assert.Contains("Terms and conditions\\n\\n1. The fleet service", screen);
            Assert.StartsWith("LoginActivity", Run("back", "screen"));
        }
    }

    public class MainContainerTests : DeviceTest
    {
        [Fact]
        public void TabsShowBadgeAndSelectingATabShowsItsScreen()
        {
            SignIn();
            var screen = Run("screen");
            // Four tabs, and a notification badge of 2 for the seeded unread entries.
            Assert.Contains("TabLayout #navigationTabs items=4", screen);
            Assert.Contains("TextView #notificationCount \"2\"", screen);
            Assert.Contains("MvxListView #listview items=4", screen);

            var notifications = Run("item navigationTabs 1", "screen");
            Assert.Contains("#listView items=3", notifications);
        }

        [Fact]
        public void MenuTabOpensOverflowMenuWhoseEntriesOpenScreensAndSignOut()
        {
            SignIn();
            var menu = Run("item navigationTabs 3", "screen");
            Assert.Contains("\"" + Res.Logout + "\"", menu);
            // The menu opens again after "back", not just the first time.
            Assert.Contains("\"" + Res.Logout + "\"", Run("back", "item navigationTabs 3", "screen"));

            // Ids are looked up by their shown texts instead of being written into the test.
            var terms = Run("tap " + IdOf(menu, Res.TermsTitle), "screen");
            Assert.StartsWith("TermsActivity", terms);
            Assert.Contains("Terms and conditions", terms);

            var confirm = Run("back", "item navigationTabs 3", "tap " + IdOf(menu, Res.Logout), "screen");
            Assert.Contains(Res.LogoutConfirm, confirm);
            // button1 confirms signing out, which returns to login.
            Assert.StartsWith("LoginActivity", Run("tap button1", "screen"));
        }
    }
}
