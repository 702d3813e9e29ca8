// Stands in for Android (Mono.Android / AndroidX / Material): Android.Widget TextView, EditText, Button and the checkable buttons, holding text and checked state and firing their listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class TextView : View
    {
        private string _text = "";
        private readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();
        private IInputFilter[] _filters = new IInputFilter[0];

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs == null) return;
            string AndroidAttr(string name) => Resources.ResolveValue(attrs.GetAttributeValue(XmlAttributeSet.AndroidNamespace, name));
            if (AndroidAttr("text") is string text) _text = text;
            if (AndroidAttr("hint") is string hint) Hint = hint;
            if (AndroidAttr("textColor") is string color && color.StartsWith("#")) TextColors = ColorStateList.ValueOf(Resources.ParseColorValue(color));
            if (AndroidAttr("maxLength") is string max && int.TryParse(max, out var m)) _filters = new IInputFilter[] { new InputFilterLengthFilter(m) };
            if (AndroidAttr("inputType") is string input) InputType = ParseInputType(input);
            if (AndroidAttr("checked") == "true" && this is CompoundButton b) b.SetCheckedSilently(true);
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        private static InputTypes ParseInputType(string value) => value.Split('|').Aggregate(InputTypes.Null, (acc, s) => acc | s switch
        {
            "text" => InputTypes.ClassText, "number" => InputTypes.ClassNumber, "phone" => InputTypes.ClassPhone, "datetime" => InputTypes.ClassDatetime,
            "textPassword" => InputTypes.ClassText | InputTypes.TextVariationPassword, "textEmailAddress" => InputTypes.ClassText | InputTypes.TextVariationEmailAddress,
            "numberDecimal" => InputTypes.ClassNumber | InputTypes.NumberFlagDecimal, "textMultiLine" => InputTypes.ClassText | InputTypes.TextFlagMultiLine,
            "numberPassword" => InputTypes.ClassNumber | InputTypes.NumberVariationPassword, _ => InputTypes.Null,
        });

        public virtual string Text
        {
            get => _text;
            set => SetTextInternal(value ?? "");
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => new Java.Lang.String(_text);
            set => Text = value?.ToString();
        }

        /// <summary>Replaces the text, applying input filters and firing watchers and events as typing does.</summary>
        protected virtual void SetTextInternal(string value)
        {
            foreach (var f in _filters)
            {
                var filtered = f.FilterFormatted(new Java.Lang.String(value), 0, value.Length, new SpannableString(""), 0, 0);
                if (filtered != null) value = filtered.ToString();
            }
            var old = _text;
            // Setting the same text again fires no watcher or event here, while Android's setText
            // notifies watchers even then.
            if (old == value) return;
            foreach (var w in _watchers.ToList()) w.BeforeTextChanged(new Java.Lang.String(old), 0, old.Length, value.Length);
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, value.Length));
            _text = value;
            OnTextChanged(new Java.Lang.String(value), 0, old.Length, value.Length);
            foreach (var w in _watchers.ToList()) w.OnTextChanged(new Java.Lang.String(value), 0, old.Length, value.Length);
            TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, old.Length, value.Length));
            var editable = Editable;
            foreach (var w in _watchers.ToList()) w.AfterTextChanged(editable);
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
        }

        protected virtual void OnTextChanged(Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter) { }
        internal IEditable Editable => new Editable(this);

        public void SetText(string text, BufferType type) => Text = text;
        public void SetText(int resid) => Text = Resources.GetString(resid);
        public void SetText(Java.Lang.ICharSequence text, BufferType type) => Text = text?.ToString();
        public void Append(string text) => Text = _text + text;
        public int Length() => _text.Length;
        public string Hint { get; set; }
        public string Error { get; set; }
        public float TextSize { get; set; } = 14;
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
        public ColorStateList TextColors { get; private set; } = ColorStateList.ValueOf(Color.Black);
        public void SetTextColor(Color color) => TextColors = ColorStateList.ValueOf(color);
        public void SetTextColor(ColorStateList colors) => TextColors = colors;
        /// <summary>
        /// Empty body: the hint colour is dropped here, while Android's TextView sets the hint text
        /// colour.
        /// </summary>
        public void SetHintTextColor(Color color) { }
        public Typeface Typeface { get; set; } = Typeface.Default;
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public GravityFlags Gravity { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public TextPaint Paint { get; } = new TextPaint();
        public ImeAction ImeOptions { get; set; }
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public int MaxLines { get; set; } = int.MaxValue;
        /// <summary>
        /// Counts only newline-separated pieces, so "a\nb" gives 2 whatever the width; Android
        /// counts laid-out lines, wrapping included, and gives 0 before layout.
        /// </summary>
        public int LineCount => _text.Split('\n').Length;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        /// <summary>
        /// SetSingleLine(false) leaves MaxLines unchanged here, whereas Android turns multi-line
        /// back on.
        /// </summary>
        public void SetSingleLine(bool singleLine) { if (singleLine) MaxLines = 1; }
        public void SetSingleLine() => MaxLines = 1;
        /// <summary>
        /// Empty: text is not shown in capitals here, unlike Android.
        /// </summary>
        public void SetAllCaps(bool allCaps) { }
        /// <summary>
        /// Empty: the style's text attributes are not applied here, unlike Android.
        /// </summary>
        public void SetTextAppearance(int resId) { }
        public void SetTextAppearance(Context context, int resId) { }
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public Text.Method.IKeyListener KeyListener { get; set; }
        public Drawable[] CompoundDrawables { get; private set; } = new Drawable[4];
        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) => CompoundDrawables = new[] { left, top, right, bottom };
        /// <summary>
        /// Unlike Android, no drawable gets its bounds set to its intrinsic size.
        /// </summary>
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) => SetCompoundDrawables(left, top, right, bottom);
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) =>
            SetCompoundDrawables(DrawableOrNull(left), DrawableOrNull(top), DrawableOrNull(right), DrawableOrNull(bottom));
        /// <summary>
        /// Start and end always go to left and right here; Android swaps them for right-to-left
        /// layouts.
        /// </summary>
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(Drawable start, Drawable top, Drawable end, Drawable bottom) => SetCompoundDrawables(start, top, end, bottom);
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom) => SetCompoundDrawablesWithIntrinsicBounds(start, top, end, bottom);
        private Drawable DrawableOrNull(int id) => id == 0 ? null : Resources.GetDrawable(id);

        public void SetFilters(IInputFilter[] filters) => _filters = filters ?? new IInputFilter[0];
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>Acts as the keyboard's action key (Done, Next, Search...).</summary>
        public virtual void OnEditorAction(ImeAction actionCode)
        {
            EditorAction?.Invoke(this, new EditorActionEventArgs(false, actionCode, null));
        }

        public interface IOnEditorActionListener : IJavaObject
        {
            bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }

        public enum BufferType { Normal = 0 }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Focusable = FocusableInTouchMode = true; }
        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        /// <summary>
        /// Clamps an index past the end to the text length, where Android throws
        /// IndexOutOfBoundsException; the two-argument form stores any values with no check.
        /// </summary>
        public void SetSelection(int index) { SelectionStart = SelectionEnd = Math.Min(index, Length()); }
        public void SetSelection(int start, int stop) { SelectionStart = start; SelectionEnd = stop; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
    }

    public interface ICheckable : IJavaObject
    {
        bool Checked { get; set; }
        void Toggle();
    }

    public abstract class CompoundButton : Button, ICheckable
    {
        private bool _checked;
        private IOnCheckedChangeListener _listener;

        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                RefreshDrawableState();
                _listener?.OnCheckedChanged(this, value);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        internal void SetCheckedSilently(bool value) => _checked = value;
        public virtual void Toggle() => Checked = !Checked;
        public Drawable ButtonDrawable { get; set; }
        public void SetButtonDrawable(int resId) => ButtonDrawable = resId == 0 ? null : Resources.GetDrawable(resId);
        public void SetButtonDrawable(Drawable d) => ButtonDrawable = d;
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) => _listener = l;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>A tap toggles the state before the click handlers run.</summary>
        public override bool PerformClick()
        {
            Toggle();
            base.PerformClick();
            return true;
        }

        public interface IOnCheckedChangeListener : IJavaObject
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }
        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public override void Toggle() { if (!Checked) Checked = true; }
    }

    public class CheckedTextView : TextView, ICheckable
    {
        public CheckedTextView(Context context) : base(context) { }
        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Checked { get; set; }
        public void Toggle() => Checked = !Checked;
    }
}
