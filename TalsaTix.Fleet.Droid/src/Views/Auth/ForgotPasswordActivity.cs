/*
 * Shows the forgot-password screen. After the base setup, it looks up the description text, the
 * user-name field and the send button, and fills them with localized strings. It then binds the
 * field and the button to ForgotPasswordViewModel. The view model receives the typed user name,
 * and it supplies the field's error text and the command the button runs.
 */
using System;
using Android.App;
using TalsaTix.Fleet.Core.ViewModels;
using TalsaTix.Fleet.Core.ViewModels.Auth;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Language;
using MvvmCross.Binding.BindingContext;

namespace TalsaTix.Fleet.Droid.Views.Auth
{
    [Activity(Theme = "@style/_TalsaTixNoBar")]
    public class ForgotPasswordActivity : BaseActivity<ForgotPasswordViewModel>, TalsaTix.Fleet.Droid.Views.Interfaces.IBaseTitleActivity
    {
        private Android.Widget.TextView _forgotText;
        private TalsaTixInputField? _userNameInput;
        private Android.Widget.Button? _sendEmailButton;
        /// <summary>
        /// Layout resource reported to the base class; every FindViewById call in OnCreate expects
        /// to find its id in this layout.
        /// </summary>
        protected override int ActivityLayoutId
        {
            get
            {
                return Resource.Layout.ForgotPasswordActivity;
            }
        }

        protected override void OnCreate(Android.OS.Bundle? bundle)
        {
            base.OnCreate(bundle);
            this._forgotText = this.FindViewById<Android.Widget.TextView>(Resource.Id.forgotpassword_text);
            this._forgotText.Text = LanguageResolver.ForgotPasswordDescription;
            this._userNameInput = this.FindViewById<TalsaTix.Fleet.Droid.Controls.TalsaTixInputField>(Resource.Id.userNameInput);
            this._userNameInput.TitleText = LanguageResolver.LoginUserName;
            // Marks the field as required. The text sizes below are in density-independent pixels:
            // 15 for the entry text and 13 for its title.
            this._userNameInput.FieldIsRequired = true;
            this._userNameInput.EditTextView.SetTextSize(Android.Util.ComplexUnitType.Dip, 15);
            this._userNameInput.TitleLabel.SetTextSize(Android.Util.ComplexUnitType.Dip, 13);
            this._sendEmailButton = this.FindViewById<Android.Widget.Button>(Resource.Id.sendEmailButton);
            this._sendEmailButton.Text = LanguageResolver.SendEmailButton.ToUpper();
            // Binding comes last because it needs the fields assigned above.
            this.DataBind();
        }

        private void DataBind()
        {
            var set = this.CreateBindingSet<ForgotPasswordActivity, ForgotPasswordViewModel>();
            set.Bind(this._userNameInput).For(c => c.BindText()).To(vm => vm.UserName);
            // Shows the view model's error stored under the "UserName" key on the input field.
            set.Bind(this._userNameInput).For(v => v.BindError()).To(vm => vm.Errors["UserName"]);
            set.Bind(this._sendEmailButton).To(vm => vm.SendEmailCommand);

            set.Apply();
        }
    }
}
