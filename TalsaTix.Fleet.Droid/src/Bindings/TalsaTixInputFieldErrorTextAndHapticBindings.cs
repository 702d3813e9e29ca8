/*
 * Three MvvmCross custom bindings: "error" and "Text" for TalsaTixInputField, and "HapticTap" for
 * any View. Each class's Create pairs its BindingName with a constructor, so the binding engine
 * builds one binding per bound view. The constructors hook the view's event, and Dispose unhooks
 * it, so a disposed binding no longer hears the view. Values flow one way for the error and the
 * tap, and both ways for the text.
 */
using System;
using System.Windows.Input;
using Android.Views;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Utilities.Platform.UserInteraction;

namespace TalsaTix.Fleet.Droid.Bindings
{
    /// <summary>
    /// "error": the bound text becomes the field's error message, shown at once.
    /// </summary>
    internal class TalsaTixInputFieldErrorTargetBinding : MvxAndroidTargetBinding<TalsaTixInputField, string>
    {
        internal const string BindingName = "error";

        internal TalsaTixInputFieldErrorTargetBinding(TalsaTixInputField target) : base(target)
        {
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<TalsaTixInputField>(BindingName, input => new TalsaTixInputFieldErrorTargetBinding(input));
        }

        protected override void SetValueImpl(TalsaTixInputField target, string value)
        {
            // ErrorText is set before Validate runs, so validation sees the new message rather
            // than the previous one.
            target.ErrorText = value;
            target.Validate();
        }
    }

    /// <summary>
    /// "Text": the field's text, both ways; typing updates the source through TextChanged.
    /// </summary>
    internal class TalsaTixInputFieldTextTargetBinding : MvxAndroidTargetBinding<TalsaTixInputField, string>
    {
        internal const string BindingName = "Text";

        internal TalsaTixInputFieldTextTargetBinding(TalsaTixInputField target) : base(target)
        {
            // Subscribed here and removed in Dispose; each keystroke pushes the whole current text
            // to the source.
            target.TextChanged += OnTextChanged;
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<TalsaTixInputField>(BindingName, input => new TalsaTixInputFieldTextTargetBinding(input));
        }

        /// <summary>
        /// Target is null-checked; when it is null the source receives null.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e) => FireValueChanged(Target?.Text);

        protected override void SetValueImpl(TalsaTixInputField target, string value)
        {
            // Writing the same text again would raise TextChanged and send the value straight back
            // to the source, so equal values are skipped.
            if (target.Text != value)
            {
                target.Text = value;
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target != null)
            {
                Target.TextChanged -= OnTextChanged;
            }
            base.Dispose(isDisposing);
        }
    }

    /// <summary>
    /// "HapticTap": a click that vibrates briefly and runs the bound command when it can execute.
    /// </summary>
    internal class HapticClickTargetBinding : MvxAndroidTargetBinding<View, ICommand>
    {
        internal const string BindingName = "HapticTap";
        private ICommand _command;

        internal HapticClickTargetBinding(View target) : base(target)
        {
            target.Click += OnClick;
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<View>(BindingName, view => new HapticClickTargetBinding(view));
        }

        /// <summary>
        /// Only stores the command; the view's enabled state is not touched, and CanExecute is
        /// checked at click time instead.
        /// </summary>
        protected override void SetValueImpl(View target, ICommand value) => _command = value;

        private void OnClick(object sender, EventArgs e)
        {
            // "!= true" covers both a null command and one that cannot execute; in either case
            // there is no vibration and nothing runs.
            if (_command?.CanExecute(null) != true)
            {
                return;
            }
            // The user interaction service is resolved on every click, before the command, so the
            // vibration comes first.
            Mvx.IoCProvider.Resolve<IUserInteraction>().Vibrate();
            _command.Execute(null);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target != null)
            {
                Target.Click -= OnClick;
            }
            base.Dispose(isDisposing);
        }
    }
}
