/*
 * Shows one child of a ViewSwitcher, chosen by a bound index.
 */
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;

namespace TalsaTix.Fleet.Droid.Bindings
{
    internal class ViewSwitcherTargetBinding : MvxAndroidTargetBinding<ViewSwitcher, int>
    {
        internal const string BindingName = "ViewIndex";

        public ViewSwitcherTargetBinding(ViewSwitcher target) : base(target)
        {
        }

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<ViewSwitcher>(BindingName,
                viewSwitcher => new ViewSwitcherTargetBinding(viewSwitcher));
        }

        protected override void SetValueImpl(ViewSwitcher target, int value)
        {
            // Assigns only when the index differs from the displayed child. Android's ViewAnimator
            // wraps an index at or past the child count to 0, and a negative one to the last
            // child.
            if (!value.Equals(target.DisplayedChild))
            {
                target.DisplayedChild = value;
            }
        }
    }
}
