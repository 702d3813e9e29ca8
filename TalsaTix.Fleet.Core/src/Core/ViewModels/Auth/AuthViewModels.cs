/*
 * Drives sign-in. The login screen validates its fields, signs in through the authentication
 * manager, then routes to the first-load screen or the main container depending on whether first
 * data was ever loaded. The forgot-password screen receives the typed user name and reuses
 * ForgotPasswordFlow's rule and normalisation, so both screens treat the name alike.
 * FirstLoginViewModel runs the initial loads in a fixed order and reports progress, and only a
 * full success marks first data as loaded. All server work runs inside BaseViewModel.RunAsync for
 * busy state and error reporting.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using MvvmCross.Commands;
using TalsaTix.Fleet.Core.DCFlows.ForgotPassword;
using TalsaTix.Fleet.Core.Managers;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.Validation;
using TalsaTix.Fleet.Core.ViewModels;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Language;

namespace TalsaTix.Fleet.Core.ViewModels.Auth
{
    public class LoginViewModel : BaseViewModel
    {
        string _userName, _password;
        IMvxCommand _loginCommand, _forgotPasswordCommand, _termsCommand;

        /// <summary>
        /// Pre-fills the user name from settings; the password always starts empty.
        /// </summary>
        public LoginViewModel() { _userName = Settings.UserName; }

        public override string PageTitle => Resources.LoginTitle;
        public string UserName { get => _userName; set => SetProperty(ref _userName, value); }
        public string Password { get => _password; set => SetProperty(ref _password, value); }

        public IMvxCommand LoginCommand => _loginCommand ??= new MvxAsyncCommand(LoginAsync);
        public IMvxCommand ForgotPasswordCommand => _forgotPasswordCommand ??= new MvxAsyncCommand(() => NavigationService.Navigate<ForgotPasswordViewModel, string>(UserName));
        public IMvxCommand TermsCommand => _termsCommand ??= new MvxAsyncCommand(() => NavigationService.Navigate<TermsViewModel>());

        async Task LoginAsync()
        {
            // Rule order matters: when both fail, the user-name message is the one alerted,
            // because the first failing rule is picked below.
            var rules = new[] { ForgotPasswordFlow.UserNameRule(UserName), new Rule(nameof(Password), !string.IsNullOrEmpty(Password), Resources.PasswordRequired) };
            if (!Validate(rules))
            {
                await UserInteraction.AlertAsync(rules.First(r => !r.Holds).Message, Resources.LoginTitle, Resources.Ok);
                return;
            }
            bool signedIn = false, refused = false;
            await RunAsync(async () =>
            {
                // Rejected credentials (401 or 400) are caught inside the work, so they reach
                // neither RunAsync's unauthorized handler, which would log out, nor its generic
                // error report; the user gets the LoginFailed alert instead. Any other failure
                // leaves both flags false and is reported by RunAsync alone.
                try
                {
                    await Get<IAuthenticationManager>().LoginAsync(SignUp.UserNameFormat.Normalize(UserName), Password);
                    signedIn = true;
                    Constants.Analytics.AnalyticsEvents.Track(Constants.Analytics.AnalyticsEvents.Login);
                }
                catch (ApiException e) when (e.IsUnauthorized || e.StatusCode == HttpStatusCode.BadRequest)
                {
                    refused = true;
                }
            });
            if (refused)
                await UserInteraction.AlertAsync(Resources.LoginFailed, Resources.LoginTitle, Resources.Ok);
            if (!signedIn)
                return;
            // Cleared only after success, so a failed attempt keeps the password for a retry.
            Password = null;
            // False routes to the first-load screen, which sets this flag once all its steps
            // succeed.
            if (Settings.HasLoadedFirstData)
                await NavigationService.Navigate<NavigationContainerViewModel>();
            else
                await NavigationService.Navigate<FirstLoginViewModel>();
        }
    }

    public class ForgotPasswordViewModel : BaseViewModel, MvvmCross.ViewModels.IMvxViewModel<string>
    {
        string _userName;
        IMvxCommand _sendEmailCommand;

        /// <summary>
        /// Receives the user name typed on the login screen.
        /// </summary>
        public void Prepare(string userName) => UserName = userName;
        public override string PageTitle => Resources.ForgotPasswordTitle;
        public string UserName { get => _userName; set => SetProperty(ref _userName, value); }
        public IMvxCommand SendEmailCommand => _sendEmailCommand ??= new MvxAsyncCommand(SendEmailAsync);

        async Task SendEmailAsync()
        {
            // && short-circuits: nothing is sent when the rule fails, and the alert and close
            // happen only if RunAsync reports success.
            if (Validate(ForgotPasswordFlow.UserNameRule(UserName)) && await RunAsync(() => new ForgotPasswordFlow(Get<IAuthService>()).RequestResetAsync(UserName)))
            {
                await UserInteraction.AlertAsync(Resources.ForgotPasswordSent, Resources.ForgotPasswordTitle, Resources.Ok);
                await NavigationService.Close(this);
            }
        }
    }

    public class TermsViewModel : BaseViewModel
    {
        string _text;
        public override string PageTitle => Resources.TermsTitle;
        public string TermsAndConditionsText { get => _text; private set => SetProperty(ref _text, value); }
        /// <summary>
        /// On failure the text stays null; RunAsync has already reported the error.
        /// </summary>
        public override Task Initialize() => RunAsync(async () => TermsAndConditionsText = await Get<IAuthService>().GetTermsAsync());
    }
}

namespace TalsaTix.Fleet.Core.DCFlows.ForgotPassword
{
    /// <summary>The password reset request: the user name it needs and the server call that mails the reset link.</summary>
    public class ForgotPasswordFlow
    {
        readonly IAuthService _auth;
        public ForgotPasswordFlow(IAuthService auth) { _auth = auth; }

        /// <summary>
        /// The field name matches the view models' UserName property, so the message lands in
        /// Errors under that key; a whitespace-only name fails.
        /// </summary>
        public static Rule UserNameRule(string userName) => new Rule("UserName", !string.IsNullOrWhiteSpace(userName), Resources.UserNameRequired);

        /// <summary>
        /// Normalises the name the same way login does before sending it.
        /// </summary>
        public Task RequestResetAsync(string userName) => _auth.ForgotPasswordAsync(ViewModels.SignUp.UserNameFormat.Normalize(userName));
    }
}

namespace TalsaTix.Fleet.Core
{
    /// <summary>Shown once after the first sign-in while the fleet's first data loads.</summary>
    public class FirstLoginViewModel : BaseViewModel
    {
        double _progress;
        public double ProgressBarValue { get => _progress; private set => SetProperty(ref _progress, value); }

        public override async Task Initialize()
        {
            var store = Get<Data.IFavouritesStore>();
            var steps = new System.Func<Task>[]
            {
                () => Get<IAuthenticationManager>().RefreshAccountAsync(),
                async () => ViewModels.RegionalSettings.RegionalAndProfileSettingsViewModel.Apply(Settings, await Get<ISettingsService>().GetSettingsAsync()),
                () => store.GetAsync(false, true),
                () => store.GetAsync(true, true)
            };
            // A failing step stops the loop, and RunAsync reports it and returns false.
            var ok = await RunAsync(async () =>
            {
                for (var i = 0; i < steps.Length; i++)
                {
                    await steps[i]();
                    // Progress is set after each finished step, so with four steps it reads 0.25,
                    // 0.5, 0.75, then 1.
                    ProgressBarValue = (i + 1) / (double)steps.Length;
                }
            });
            // Only a full pass sets the flag, so after a failure the next sign-in comes back to
            // this screen; the app moves on to the main container either way.
            if (ok)
                Settings.HasLoadedFirstData = true;
            await NavigationService.Navigate<NavigationContainerViewModel>();
        }
    }
}
