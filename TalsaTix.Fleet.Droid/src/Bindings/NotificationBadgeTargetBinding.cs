/*
 * Drives a notification badge text view from an integer count: hidden at zero, otherwise shown
 * with text formatted by NotificationBadgeHelper.
 */
using Android.Widget;
using TalsaTix.Fleet.Core.Helpers;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;

namespace TalsaTix.Fleet.Droid.Bindings
{
    public class NotificationBadgeTargetBinding : MvxAndroidTargetBinding<TextView, int>
    {
        internal const string BindingName = "NotificationBell";

        public NotificationBadgeTargetBinding(TextView target) : base(target)
        {
        }

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<TextView>(BindingName,
                textview => new NotificationBadgeTargetBinding(textview));
        }

        protected override void SetValueImpl(TextView target, int value)
        {
            // Only exactly zero hides the badge; any other count, negative included, makes it
            // visible.
            if (value == 0)
            {
                target.Visibility = Android.Views.ViewStates.Gone;
                return;
            }

            target.Visibility = Android.Views.ViewStates.Visible;
            // Visibility is restored before the text is set, because an earlier zero left the
            // badge Gone.
            target.Text = NotificationBadgeHelper.NotificationBadgeCountHelper(value);
        }
    }
}
