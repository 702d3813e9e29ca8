/*
 * Binds a nullable date to a TalsaTix input field in both directions. SetValueImpl writes source
 * values to the field's Date. When the field raises DateChanged, the handler reads Date back and
 * reports it through FireValueChanged. The weak event subscription made in SubscribeToEvents is
 * kept as a token and released in Dispose.
 */
using System;
using TalsaTix.Fleet.Droid.Controls;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.WeakSubscription;

namespace TalsaTix.Fleet.Droid.Bindings
{
    internal class TalsaTixInputFieldDateTargetBinding : MvxAndroidTargetBinding<TalsaTixInputField, DateTimeOffset?>
    {
        internal const string BindingName = "date";
        /// <summary>
        /// Holds the DateChanged subscription; stays null until SubscribeToEvents runs with a
        /// target.
        /// </summary>
        private IDisposable _token;

        internal TalsaTixInputFieldDateTargetBinding(TalsaTixInputField target) : base(target)
        {
        }

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<TalsaTixInputField>(BindingName,
                input => new TalsaTixInputFieldDateTargetBinding(input));
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(TalsaTixInputField target, DateTimeOffset? value)
        {
            target.Date = value;
        }

        public override void SubscribeToEvents()
        {
            if (Target == null)
            {
                return;
            }

            // A weak subscription does not keep this binding alive through the field's event.
            _token = Target.WeakSubscribe<TalsaTixInputField, EventArgs>(nameof(TalsaTixInputField.DateChanged), OnDateChanged);
        }

        private void OnDateChanged(object sender, EventArgs args)
        {
            var target = sender as TalsaTixInputField;
            // The date is read from the sender, since the plain event arguments carry no value.
            FireValueChanged(target.Date);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _token?.Dispose();
                _token = null;
            }
            
            base.Dispose(isDisposing);
        }
    }
}
