// Stands in for MvvmCross.Platforms.Android.Binding: Android target binding bases, the built-in view bindings (Click, Visible, Text, Checked, drawables, colours) and the Bind...() name helpers.
using System;
using System.Windows.Input;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.UI;

namespace MvvmCross.Platforms.Android.Binding.Target
{
    public abstract class MvxAndroidTargetBinding<TTarget, TValue> : MvxConvertingTargetBinding where TTarget : class
    {
        protected MvxAndroidTargetBinding(TTarget target) : base(target) { }
        protected new TTarget Target => base.Target as TTarget;
        protected IMvxAndroidGlobals AndroidGlobals => Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
        public override Type TargetValueType => typeof(TValue);
        protected sealed override void SetValueImpl(object target, object value) => SetValueImpl((TTarget)target, (TValue)value);
        protected abstract void SetValueImpl(TTarget target, TValue value);
    }

    // Runs the bound command on click; the view is enabled while the command can execute.
    public class MvxViewClickBinding : MvxAndroidTargetBinding<View, ICommand>
    {
        ICommand _command;
        public MvxViewClickBinding(View view) : base(view) { view.Click += OnClick; }
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        void OnClick(object sender, EventArgs e)
        {
            if (_command?.CanExecute(null) == true)
                _command.Execute(null);
        }

        void OnCanExecuteChanged(object sender, EventArgs e) { if (Target != null) Target.Enabled = _command?.CanExecute(null) ?? true; }

        protected override void SetValueImpl(View target, ICommand value)
        {
            if (_command != null) _command.CanExecuteChanged -= OnCanExecuteChanged;
            _command = value;
            if (_command != null) _command.CanExecuteChanged += OnCanExecuteChanged;
            OnCanExecuteChanged(null, EventArgs.Empty);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target != null) Target.Click -= OnClick;
            if (isDisposing && _command != null) _command.CanExecuteChanged -= OnCanExecuteChanged;
            base.Dispose(isDisposing);
        }
    }

    // One-way setters: Visible/Hidden (bool), DrawableId/DrawableName, BackgroundColor/TextColor.
    public class MvxViewSetterBinding<TView, TValue> : MvxAndroidTargetBinding<TView, TValue> where TView : View
    {
        readonly Action<TView, TValue> _set;
        public MvxViewSetterBinding(TView view, Action<TView, TValue> set) : base(view) { _set = set; }
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        protected override void SetValueImpl(TView target, TValue value) => _set(target, value);
    }

    // Text of a TextView; for an EditText typing writes back (two-way).
    public class MvxTextViewTextTargetBinding : MvxAndroidTargetBinding<TextView, string>
    {
        public MvxTextViewTextTargetBinding(TextView view) : base(view) { }
        public override MvxBindingMode DefaultMode => Target is EditText ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;
        public override void SubscribeToEvents() => Target.AfterTextChanged += OnTextChanged;
        void OnTextChanged(object sender, EventArgs e) => FireValueChanged(Target?.Text);
        protected override void SetValueImpl(TextView target, string value) { if ((target.Text ?? "") != (value ?? "")) target.Text = value; }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target != null) Target.AfterTextChanged -= OnTextChanged;
            base.Dispose(isDisposing);
        }
    }

    public class MvxCompoundButtonCheckedTargetBinding : MvxAndroidTargetBinding<CompoundButton, bool>
    {
        public MvxCompoundButtonCheckedTargetBinding(CompoundButton view) : base(view) { }
        public override void SubscribeToEvents() => Target.CheckedChange += OnChecked;
        void OnChecked(object sender, CompoundButton.CheckedChangeEventArgs e) => FireValueChanged(e.IsChecked);
        protected override void SetValueImpl(CompoundButton target, bool value) { if (target.Checked != value) target.Checked = value; }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target != null) Target.CheckedChange -= OnChecked;
            base.Dispose(isDisposing);
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding
{
    public static class MvxAndroidPropertyBinding
    {
        public static string BindClick(this View view) => "Click";
        public static string BindVisible(this View view) => "Visible";
        public static string BindHidden(this View view) => "Hidden";
        public static string BindDrawableId(this ImageView view) => "DrawableId";
        public static string BindDrawableName(this ImageView view) => "DrawableName";
    }

    public static class MvxAndroidBindingBuilder
    {
        // Registers the built-in view bindings, Android value coercions and default target names.
        public static void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            // Only these binding names are registered in this stub. MvvmCross registers more
            // Android bindings, LongClick among them.
            registry.RegisterCustomBindingFactory<View>("Click", v => new MvxViewClickBinding(v));
            registry.RegisterCustomBindingFactory<View>("Visible", v => new MvxViewSetterBinding<View, bool>(v, (t, b) => t.Visibility = b ? ViewStates.Visible : ViewStates.Gone));
            registry.RegisterCustomBindingFactory<View>("Hidden", v => new MvxViewSetterBinding<View, bool>(v, (t, b) => t.Visibility = b ? ViewStates.Gone : ViewStates.Visible));
            registry.RegisterCustomBindingFactory<TextView>("Text", v => new MvxTextViewTextTargetBinding(v));
            registry.RegisterCustomBindingFactory<CompoundButton>("Checked", v => new MvxCompoundButtonCheckedTargetBinding(v));
            registry.RegisterCustomBindingFactory<ImageView>("DrawableId", v => new MvxViewSetterBinding<ImageView, int>(v, SetDrawable));
            registry.RegisterCustomBindingFactory<ImageView>("DrawableName", v => new MvxViewSetterBinding<ImageView, string>(v,
                (t, name) => SetDrawable(t, string.IsNullOrEmpty(name) ? 0 : t.Resources.GetIdentifier(name, "drawable", t.Context?.PackageName))));
            registry.RegisterCustomBindingFactory<View>("BackgroundColor", v => new MvxViewSetterBinding<View, Color>(v, (t, c) => t.SetBackgroundColor(c)));
            registry.RegisterCustomBindingFactory<TextView>("TextColor", v => new MvxViewSetterBinding<TextView, Color>(v, (t, c) => t.SetTextColor(c)));
            if (MvxCoerce.Rules.Contains(ToNative))
                return;
            MvxCoerce.Rules.Add(ToNative);
            MvxBindingExtensions.DefaultTargetNames.Add(t => t is Button || t is ImageButton ? "Click" : t is CompoundButton ? "Checked" : t is TextView ? "Text" : null);
        }

        static void SetDrawable(ImageView view, int id)
        {
            if (id == 0)
                view.SetImageDrawable(null);
            else
                view.SetImageResource(id);
        }

        // bool and MvxVisibility to ViewStates (and back to bool), System.Drawing.Color to Android's Color.
        static (bool, object) ToNative(Type type, object value)
        {
            if (type == typeof(ViewStates) && value is bool b)
                return (true, b ? ViewStates.Visible : ViewStates.Gone);
            if (type == typeof(ViewStates) && value is MvxVisibility v)
                return (true, v == MvxVisibility.Visible ? ViewStates.Visible : v == MvxVisibility.Hidden ? ViewStates.Invisible : ViewStates.Gone);
            if (type == typeof(bool) && (value is ViewStates || value is MvxVisibility))
                return (true, (int)value == 0);
            if (type == typeof(Color) && value is System.Drawing.Color c)
                return (true, new Color(c.R, c.G, c.B, c.A));
            return (false, null);
        }
    }
}
