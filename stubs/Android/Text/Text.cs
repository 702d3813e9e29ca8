// Stands in for Android (Mono.Android / AndroidX / Material): Android.Text watchers, editables, input filters and types, spans, TextUtils, Html; Android.Text.Method.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using Java.Lang;

namespace Android.Text
{
    public interface ITextWatcher : IJavaObject
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    public interface ISpanned : ICharSequence { }
    public interface ISpannable : ISpanned { void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags); }

    public interface IEditable : ISpannable
    {
        IEditable Append(string text);
        IEditable Replace(int st, int en, string text);
        IEditable Insert(int where, string text);
        IEditable Delete(int st, int en);
        void Clear();
    }

    [Flags]
    public enum SpanTypes { ExclusiveExclusive = 33 }

    /// <summary>The editable text of a TextView: changes write back to the view, firing its watchers.</summary>
    internal sealed class Editable : Java.Lang.Object, IEditable
    {
        private readonly TextView _view;
        public Editable(TextView view) { _view = view; }
        private string Value => _view.Text;
        public char CharAt(int index) => Value[index];
        public int Length() => Value.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new Java.Lang.String(Value.Substring(start, end - start));
        public override string ToString() => Value;
        /// <summary>
        /// Spans are dropped, unlike Android's editable text, which keeps them.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { }
        public IEditable Append(string text) { _view.Text = Value + text; return this; }
        public IEditable Replace(int st, int en, string text) { _view.Text = Value.Substring(0, st) + text + Value.Substring(en); return this; }
        public IEditable Insert(int where, string text) => Replace(where, where, text);
        public IEditable Delete(int st, int en) => Replace(st, en, "");
        public void Clear() => _view.Text = "";
    }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        private readonly string _value;
        public SpannableString(string value) { _value = value ?? ""; }
        public SpannableString(ICharSequence value) : this(value?.ToString()) { }
        public List<(Java.Lang.Object Span, int Start, int End)> Spans { get; } = new List<(Java.Lang.Object, int, int)>();
        public char CharAt(int index) => _value[index];
        public int Length() => _value.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new SpannableString(_value.Substring(start, end - start));
        public override string ToString() => _value;
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => Spans.Add((what, start, end));
    }

    public class SpannableStringBuilder : SpannableString
    {
        public SpannableStringBuilder(string value) : base(value) { }
    }

    public interface IInputFilter : IJavaObject
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    /// <summary>Keeps the text at most <c>Max</c> characters long.</summary>
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        public int Max { get; }
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var keep = Max - (dest.Length() - (dend - dstart));
            if (keep <= 0) return new Java.Lang.String("");
            if (keep >= end - start) return null;
            return source.SubSequenceFormatted(start, start + keep);
        }
    }

    [Flags]
    public enum InputTypes
    { Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4, TextVariationEmailAddress = 32, TextVariationPassword = 128, TextFlagMultiLine = 131072, NumberFlagDecimal = 8192, NumberVariationPassword = 16 }

    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
        public static bool IsEmpty(ICharSequence str) => str == null || str.Length() == 0;
        public static string Join(string delimiter, IEnumerable<object> tokens) => string.Join(delimiter, tokens);
        public enum TruncateAt { Start = 0 }
    }

    public enum FromHtmlOptions { ModeLegacy = 0 }

    public static class Html
    {
        /// <summary>Drops the tags and decodes entities; line breaks become new lines.</summary>
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);
        /// <summary>
        /// Returns plain text with no style spans, whereas Android turns tags such as bold into
        /// spans; the flags argument is ignored.
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var text = Regex.Replace(source ?? "", @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", "");
            return new SpannableString(System.Net.WebUtility.HtmlDecode(text));
        }
    }

    public class TextPaint : Paint { }

    public abstract class Layout : Java.Lang.Object
    {
        public enum Alignment { AlignCenter = 2 }
    }

    public class StaticLayout : Layout
    {
        private readonly Paint _paint;
        public StaticLayout(string source, Paint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad) : this(source, 0, source?.Length ?? 0, paint, width, align, spacingmult, spacingadd, includepad) { }
        public StaticLayout(string source, int bufstart, int bufend, Paint paint, int outerwidth, Alignment align, float spacingmult, float spacingadd, bool includepad)
        {
            Text = source?.Substring(bufstart, bufend - bufstart) ?? "";
            Width = outerwidth;
            _paint = paint;
        }
        public string Text { get; }
        public int Width { get; }
        /// <summary>
        /// Lines break only at new lines and never wrap at the width as Android's StaticLayout
        /// does; GetLineWidth just caps a long line at Width.
        /// </summary>
        public int LineCount => Text.Split('\n').Length;
        private float LineHeight => _paint.Descent() - _paint.Ascent();
        public int Height => (int)(LineCount * LineHeight);
        public float GetLineWidth(int line) => Math.Min(Width, _paint.MeasureText(Text.Split('\n')[line]));
        public int GetLineBaseline(int line) => (int)(line * LineHeight - _paint.Ascent());
        public int GetLineBottom(int line) => (int)((line + 1) * LineHeight);
        /// <summary>
        /// Draws nothing, unlike Android.
        /// </summary>
        public void Draw(Canvas canvas) { }
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod : IJavaObject { }
    public interface IMovementMethod : IJavaObject { }
    public interface IKeyListener : IJavaObject { }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }

    public class HideReturnsTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static HideReturnsTransformationMethod Instance { get; } = new HideReturnsTransformationMethod();
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static LinkMovementMethod Instance { get; } = new LinkMovementMethod();
    }

    public class DigitsKeyListener : Java.Lang.Object, IKeyListener
    {
        public string Accepted { get; private set; }
        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener { Accepted = accepted };
        public static DigitsKeyListener GetInstance(bool sign, bool @decimal) => new DigitsKeyListener { Accepted = "0123456789" + (sign ? "-" : "") + (@decimal ? "." : "") };
    }
}
