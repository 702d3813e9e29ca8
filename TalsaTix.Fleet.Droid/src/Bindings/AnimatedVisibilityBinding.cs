/*
 * Binds a boolean to a view by fading it instead of switching its Visibility. True fades the view
 * in over half a second and false fades it out; Create registers the binding under the
 * "AnimatedVisibility" name.
 */
using Android.Views;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;
using System;
using Xam.Animations;

namespace TalsaTix.Fleet.Droid.Bindings
{
    public class AnimatedVisibilityBinding : MvxAndroidTargetBinding<View, bool>
    {
        internal const string BindingName = "AnimatedVisibility";

        public AnimatedVisibilityBinding(View target) : base(target)
        {
        }

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<View>(BindingName, view => new AnimatedVisibilityBinding(view));
        }

        protected override void SetValueImpl(View target, bool value)
        {
            // The Alpha checks skip fades that would change nothing: a fully opaque view is not
            // faded in again, and a fully transparent one is not faded out. The animation is not
            // awaited, so the setter returns before it ends.
            if (value && target.Alpha < 1)
            {
                target.AnimateAsync(Animations.FadeIn(TimeSpan.FromSeconds(0.5)));
            }
            else
            {
                if (!value && target.Alpha > 0)
                {
                    target.AnimateAsync(Animations.FadeOut(TimeSpan.FromSeconds(0.5)));
                }
            }
        }
    }
}
