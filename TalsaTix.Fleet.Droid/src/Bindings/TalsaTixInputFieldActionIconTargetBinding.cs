/*
 * Sets the action icon image of a TalsaTix input field from a bound drawable resource id, one way
 * from view model to view.
 */
using TalsaTix.Fleet.Droid.Controls;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;

namespace TalsaTix.Fleet.Droid.Bindings
{
    internal class TalsaTixInputFieldActionIconTargetBinding : MvxAndroidTargetBinding<TalsaTixInputField, int>
    {
        /// <summary>
        /// The binding name is the ActionIcon property's name, so layouts bind it as "ActionIcon".
        /// </summary>
        internal const string BindingName = nameof(TalsaTixInputField.ActionIcon);

        internal TalsaTixInputFieldActionIconTargetBinding(TalsaTixInputField field) : base(field)
        {
        }

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<TalsaTixInputField>(BindingName,
                input => new TalsaTixInputFieldActionIconTargetBinding(input));
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(TalsaTixInputField target, int value)
        {
            // The int is passed straight to SetImageResource, so it must be a drawable resource
            // id.
            target.ActionIcon.SetImageResource(value);
        }
    }
}
