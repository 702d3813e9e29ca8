/*
 * Startup screen for FirstLoginViewModel that drives a progress bar from the view model and
 * ignores the back button.
 */
using Android.App;
using Android.Content.PM;
using Android.Webkit;
using Android.Widget;
using TalsaTix.Fleet.Core;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.AppCompat;
using TalsaTix.Fleet.Droid.Views.Utils;
using System;

namespace TalsaTix.Fleet.Droid
{
    [Activity(Theme = "@style/Theme.Splash")]
    public class FirstLoginActivity : MvxAppCompatActivity<FirstLoginViewModel>
    {
        WebView _webLoadingIcon;
        ProgressBar _progressBar;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            this.SetOrientation();

            base.OnCreate(bundle);


            SetContentView(Resource.Layout.activity_firstlogin);


            _progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);

            // Bound once, so the progress bar follows the view model for the activity's life.
            this.CreateBinding(this).For("ProgressBarValue").To<FirstLoginViewModel>(model => model.ProgressBarValue).Apply();
        }

        /// <summary>
        /// Write-only target of the binding in OnCreate, which names it by string, so renaming it
        /// breaks that binding. The value is a fraction of Max: 0.5 with Max 100 gives 50, and the
        /// int cast truncates, so 0.999 gives 99.
        /// </summary>
        public double ProgressBarValue
        {
            set
            {
                _progressBar.Progress = (int)(value * _progressBar.Max);

            }
        }

        /// <summary>
        /// Base is not called, so pressing back leaves this screen in place.
        /// </summary>
        public override void OnBackPressed()
        {

        }
    }
}
