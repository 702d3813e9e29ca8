/*
 * Runs a bound command whenever a TalsaTix input field gains or loses focus. The source side
 * supplies only the command, which SetValueImpl stores. Focus changes reach OnFocusChanged through
 * a weak subscription made in SubscribeToEvents, and Dispose releases that subscription.
 */
using System;
using System.Windows.Input;
using Android.Views;
using TalsaTix.Fleet.Droid.Controls;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.WeakSubscription;

namespace TalsaTix.Fleet.Droid.Bindings
{
    internal class TalsaTixInputFieldFocusTargetBinding : MvxAndroidTargetBinding<TalsaTixInputField, ICommand>
    {
        internal const string BindingName = "Focus";
        /// <summary>
        /// Set only when the field has an edit text view at subscription time; otherwise it stays
        /// null and no focus events arrive.
        /// </summary>
        private IDisposable _subscriptionFocusChanged;
        private ICommand _command;

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        internal TalsaTixInputFieldFocusTargetBinding(TalsaTixInputField target) : base(target)
        {
        }

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<TalsaTixInputField>(BindingName,
                input => new TalsaTixInputFieldFocusTargetBinding(input));
        }

        public override void SubscribeToEvents()
        {
            // Without an edit text view no subscription is made, so the bound command never runs
            // for this field.
            if (Target?.EditTextView != null)
            {
                _subscriptionFocusChanged = Target.WeakSubscribe<TalsaTixInputField, View.FocusChangeEventArgs>(nameof(TalsaTixInputField.FocusChanged),
                    OnFocusChanged);
            }
        }

        private void OnFocusChanged(object sender, View.FocusChangeEventArgs e)
        {
            // The focus state is passed as the command parameter. A focus change before
            // SetValueImpl has stored a command, or with a null one bound, runs nothing.
            _command?.Execute(e.HasFocus);
        }

        protected override void SetValueImpl(TalsaTixInputField target, ICommand value)
        {
            // A replaced command takes effect on the next focus change; nothing runs at assignment
            // time.
            _command = value;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _subscriptionFocusChanged?.Dispose();
                _subscriptionFocusChanged = null;
            }
            
            base.Dispose(isDisposing);
        }
    }
}
