/*
 * Sign-in screen: it fetches the views from the activity layout, fills their texts from
 * LanguageResolver, and marks both fields as required. Then one binding set ties the fields' text
 * and error messages, the sign-in button and the two links to LoginViewModel.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using TalsaTix.Fleet.Core.ViewModels.Auth;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Language;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// Sign-in: user name, password and sign in; links to forgot password and the terms.
    /// </summary>
    [Activity(Theme = "@style/_TalsaTixNoBar")]
    public class LoginActivity : BaseActivity<LoginViewModel>
    {
        protected override int ActivityLayoutId => Resource.Layout.LoginActivity;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var userName = FindViewById<TalsaTixInputField>(Resource.Id.userNameInput);
            userName.TitleText = LanguageResolver.LoginUserName;
            userName.FieldIsRequired = true;
            var password = FindViewById<TalsaTixInputField>(Resource.Id.passwordInput);
            password.TitleText = LanguageResolver.LoginPassword;
            password.FieldIsRequired = true;
            // Sets the password field's input type to Password.
            password.Type = TalsaTixInputField.InputType.Password;
            var loginButton = FindViewById<Button>(Resource.Id.loginButton);
            // The button label is upper-cased with the current culture's rules.
            loginButton.Text = LanguageResolver.LoginButton.ToUpper();
            var forgotPassword = FindViewById<TextView>(Resource.Id.forgotPasswordButton);
            forgotPassword.Text = LanguageResolver.ForgotPasswordLink;
            var terms = FindViewById<TextView>(Resource.Id.termsButton);
            terms.Text = LanguageResolver.TermsLink;

            var set = this.CreateBindingSet<LoginActivity, LoginViewModel>();
            set.Bind(userName).For(v => v.BindText()).To(vm => vm.UserName);
            // Each field's error comes from the view model's Errors indexer, keyed by the property
            // name, so each field shows only its own message.
            set.Bind(userName).For(v => v.BindError()).To(vm => vm.Errors["UserName"]);
            set.Bind(password).For(v => v.BindText()).To(vm => vm.Password);
            set.Bind(password).For(v => v.BindError()).To(vm => vm.Errors["Password"]);
            // No For target is named, so the button's default binding is used; the two links name
            // "Click" explicitly.
            set.Bind(loginButton).To(vm => vm.LoginCommand);
            set.Bind(forgotPassword).For("Click").To(vm => vm.ForgotPasswordCommand);
            set.Bind(terms).For("Click").To(vm => vm.TermsCommand);
            // None of the bindings above take effect until Apply is called.
            set.Apply();
        }
    }
}
