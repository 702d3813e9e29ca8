// Stands in for MvvmCross.Converters: value converters, their typed bases and the name registry bindings look them up in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public static class MvxBindingConstant
    {
        public static readonly object DoNothing = new object();
        public static readonly object UnsetValue = new object();
    }

    public abstract class MvxValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) => MvxBindingConstant.UnsetValue;
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => MvxBindingConstant.UnsetValue;
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TFrom from)
                return Convert(from, targetType, parameter, culture);
            if (value == null && default(TFrom) == null)
                return Convert(default(TFrom), targetType, parameter, culture);
            // Any other value goes through Convert.ChangeType with the culture, so a string "5"
            // reaches an int TFrom as 5. The MvvmCross class only casts here, so the same value
            // gives UnsetValue there.
            try { return Convert((TFrom)System.Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(TFrom)) ?? typeof(TFrom), culture), targetType, parameter, culture); }
            catch (Exception) { return MvxBindingConstant.UnsetValue; }
        }

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is TTo || value == null ? ConvertBack((TTo)value, targetType, parameter, culture) : MvxBindingConstant.UnsetValue;

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    public abstract class MvxValueConverter<TFrom> : MvxValueConverter<TFrom, object>
    {
    }

    public interface IMvxValueConverterLookup
    {
        IMvxValueConverter Find(string converterName);
    }

    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);
    }

    public class MvxValueConverterRegistry : IMvxValueConverterLookup, IMvxValueConverterRegistry
    {
        readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        public IMvxValueConverter Find(string converterName)
            => converterName != null && _converters.TryGetValue(converterName, out var c) ? c : null;

        public void AddOrOverwrite(string name, IMvxValueConverter converter) => _converters[name] = converter;

        // Registers each converter under its class name without an "Mvx" start and the "ValueConverter" or "Converter" ending, and under the full name.
        public void AddOrOverwriteFrom(Type converterType)
        {
            var converter = (IMvxValueConverter)Activator.CreateInstance(converterType);
            AddOrOverwrite(converterType.Name, converter);
            AddOrOverwrite(NameOf(converterType), converter);
        }

        public static string NameOf(Type converterType)
        {
            var name = converterType.Name.StartsWith("Mvx", StringComparison.Ordinal) ? converterType.Name.Substring(3) : converterType.Name;
            foreach (var end in new[] { "ValueConverter", "Converter" })
                if (name.EndsWith(end, StringComparison.Ordinal) && name.Length > end.Length)
                    return name.Substring(0, name.Length - end.Length);
            return name;
        }

        public void Fill(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null))
                AddOrOverwriteFrom(type);
        }
    }
}
