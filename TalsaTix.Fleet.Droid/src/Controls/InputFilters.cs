using Android.Text;
using Java.Lang;

namespace TalsaTix.Fleet.Droid.Controls
{
    /// <summary>
    /// Base of the field's input filters: judges the text an edit would produce, keeping the edit
    /// (null) when it is acceptable and dropping it (empty) otherwise.
    /// </summary>
    public abstract class ResultInputFilter : Object, IInputFilter
    {
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var before = dest?.ToString() ?? string.Empty;
            var inserted = source?.ToString().Substring(start, end - start) ?? string.Empty;
            var result = before.Substring(0, dstart) + inserted + before.Substring(dend);
            return IsAcceptable(result) ? null : new String(string.Empty);
        }

        protected abstract bool IsAcceptable(string result);
    }

    /// <summary>
    /// At most one decimal separator (dot or comma) followed by at most the given number of digits.
    /// </summary>
    public class DecimalDigitsInputFilter : ResultInputFilter
    {
        private readonly int _maxDecimalPlaces;

        public DecimalDigitsInputFilter(int maxDecimalPlaces)
        {
            _maxDecimalPlaces = maxDecimalPlaces;
        }

        protected override bool IsAcceptable(string result)
        {
            var separator = result.IndexOfAny(new[] { '.', ',' });
            return separator < 0
                || (result.IndexOfAny(new[] { '.', ',' }, separator + 1) < 0 && result.Length - separator - 1 <= _maxDecimalPlaces);
        }
    }

    /// <summary>
    /// A whole number from min to max; an empty text or a lone minus sign is let through while typing.
    /// </summary>
    public class CustomRangeInputFilter : ResultInputFilter
    {
        private readonly int _min;
        private readonly int _max;

        public CustomRangeInputFilter(int min, int max)
        {
            _min = min;
            _max = max;
        }

        protected override bool IsAcceptable(string result)
        {
            return result.Length == 0 || (result == "-" && _min < 0)
                || (long.TryParse(result, out var value) && value >= _min && value <= _max);
        }
    }
}
