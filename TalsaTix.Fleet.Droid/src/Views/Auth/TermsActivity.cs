/*
 * Shows the terms-and-conditions screen by binding one text view to the view model's
 * TermsAndConditionsText, so the text comes from the view model and not from the layout.
 */
using Android.App;
using Android.OS;
using TalsaTix.Fleet.Core.ViewModels.Auth;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using MvvmCross.Binding.BindingContext;

namespace TalsaTix.Fleet.Droid.Views.Auth
{
    [Activity(Theme = "@style/_TalsaTixNoBar")]
    public class TermsActivity : BaseActivity<TermsViewModel>, IBaseTitleActivity
    {
        protected override int ActivityLayoutId
        {
            get
            {
                return Resource.Layout.TermsActivity;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var terms = this.FindViewById<Android.Widget.TextView>(Resource.Id.termsconditions_text);

            var set = this.CreateBindingSet<TermsActivity, TermsViewModel>();
            set.Bind(terms).For(v => v.Text).To(vm => vm.TermsAndConditionsText);
            // Nothing is bound until Apply runs.
            set.Apply();
        }
    }
}
