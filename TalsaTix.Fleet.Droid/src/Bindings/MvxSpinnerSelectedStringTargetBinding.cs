/*
 * Selects a spinner item to match a bound string, using the string's position in the spinner's
 * item source.
 */
using System.Collections.Generic;
using TalsaTix.Fleet.Droid.Controls;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Droid.Support.V7.AppCompat.Widget;
using MvvmCross.Platforms.Android.Binding.Target;

namespace TalsaTix.Fleet.Droid.Bindings
{
    internal class MvxSpinnerSelectedStringTargetBinding : MvxAndroidTargetBinding<MvxAppCompatSpinner, string>
    {
        internal const string BindingName = "Selector";

        internal MvxSpinnerSelectedStringTargetBinding(MvxAppCompatSpinner field) : base(field)
        {

        }

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<MvxAppCompatSpinner>(BindingName,
                field => new MvxSpinnerSelectedStringTargetBinding(field));
        }

        protected override void SetValueImpl(MvxAppCompatSpinner target, string value)
        {
            if (target == null)
            {
                return;
            }

            // Only a List<string> source is handled; any other source type, a null source, or a
            // value not in the list leaves the current selection unchanged.
            var itemsSource = target.ItemsSource as List<string>;

            if (itemsSource != null && itemsSource.Contains(value))
            {
                // With duplicate strings IndexOf picks the first, so {"A","B","A"} with "A"
                // selects position 0.
                target.SetSelection(itemsSource.IndexOf(value));
            }
        }
    }
}
