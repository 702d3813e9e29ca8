/*
 * Shows or hides the progress bar inside a bound view from a boolean, registered under the
 * "ProgressBar" binding name through the factory in Create.
 */
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;

namespace TalsaTix.Fleet.Droid.Bindings
{
    internal class LoadingIndicatorTargetBinding : MvxAndroidTargetBinding<View, bool>
    {
        internal const string BindingName = "ProgressBar";
        private readonly Android.Widget.ProgressBar _progressbar;

        public LoadingIndicatorTargetBinding(View target) : base(target)
        {
            // The bar is looked up once, by the loading_icon id; if the view has no such child, it
            // stays null and every later value is ignored.
            _progressbar = target.FindViewById<Android.Widget.ProgressBar>(Resource.Id.loading_icon);
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<View>(BindingName,
                view => new LoadingIndicatorTargetBinding(view));
        }

        protected override void SetValueImpl(View target, bool value)
        {
            if (_progressbar != null)
            {
                if (value)
                {
                    _progressbar.Visibility = ViewStates.Visible;
                }
                else
                {
                    // Gone, not Invisible, so the hidden bar also gives up its layout space.
                    _progressbar.Visibility = ViewStates.Gone;
                }
            }
        }
    }
}
