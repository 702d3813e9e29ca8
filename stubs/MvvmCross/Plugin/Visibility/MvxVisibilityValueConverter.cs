// Stands in for MvvmCross.Plugin.Visibility (and MvvmCross.UI.MvxVisibility): converters from truthy values to visibility.
using System;
using System.Collections;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace MvvmCross.UI
{
    public enum MvxVisibility
    {
        Visible,
        Collapsed,
        Hidden
    }
}

namespace MvvmCross.Plugin.Visibility
{
    public abstract class MvxBaseVisibilityValueConverter : MvxValueConverter
    {
        // true, non-zero numbers, non-empty strings and collections, and other non-null objects count as visible.
        public static bool IsTruthy(object value)
        {
            switch (value)
            {
                case null: return false;
                case bool b: return b;
                case string s: return s.Length > 0;
                case ICollection c: return c.Count > 0;
                case IConvertible n when value.GetType().IsPrimitive || value is decimal: return n.ToDouble(CultureInfo.InvariantCulture) != 0;
                default: return true;
            }
        }

        protected abstract MvxVisibility ToVisibility(object value, object parameter);

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ToVisibility(value, parameter);
    }

    public class MvxVisibilityValueConverter : MvxBaseVisibilityValueConverter
    {
        protected override MvxVisibility ToVisibility(object value, object parameter)
        {
            var visible = IsTruthy(value);
            if (parameter is string p && p.Equals("invert", StringComparison.OrdinalIgnoreCase))
                visible = !visible;
            return visible ? MvxVisibility.Visible : MvxVisibility.Collapsed;
        }
    }

    public class MvxInvertedVisibilityValueConverter : MvxVisibilityValueConverter
    {
        protected override MvxVisibility ToVisibility(object value, object parameter)
            => base.ToVisibility(value, parameter) == MvxVisibility.Visible ? MvxVisibility.Collapsed : MvxVisibility.Visible;
    }
}
