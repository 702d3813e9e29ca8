// Stands in for MvvmCross.Binding: value coercion between source and target types, and property lookup through hidden members.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MvvmCross.Converters;

namespace MvvmCross.Binding
{
    public static class MvxCoerce
    {
        // Platform conversions (e.g. bool to Android ViewStates); each returns true when it handled the value.
        public static readonly List<Func<Type, object, (bool, object)>> Rules = new List<Func<Type, object, (bool, object)>>();

        public static object DefaultOf(Type type) => type != null && type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;

        public static object To(Type type, object value)
        {
            if (type == null || type == typeof(object))
                return value == MvxBindingConstant.UnsetValue ? null : value;
            if (value == null || value == MvxBindingConstant.UnsetValue)
                return DefaultOf(type);
            if (type.IsInstanceOfType(value))
                return value;
            foreach (var rule in Rules)
            {
                var (handled, result) = rule(type, value);
                if (handled)
                    return result;
            }
            if (type == typeof(string))
                return value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString();
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target.IsEnum)
                    return value is string s ? Enum.Parse(target, s, true) : value.GetType().IsEnum && Enum.IsDefined(target, value.ToString()) ? Enum.Parse(target, value.ToString()) : Enum.ToObject(target, Convert.ToInt64(value));
                if (value is IConvertible)
                    return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return DefaultOf(type);
            }
            return value;
        }
    }

    public static class MvxReflection
    {
        public static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetIndexParameters().Length == 0);
                if (p != null)
                    return p;
            }
            return type.IsInterface
                ? type.GetInterfaces().Select(i => i.GetProperty(name)).FirstOrDefault(p => p != null)
                : null;
        }

        public static PropertyInfo FindIndexer(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.GetIndexParameters().Length == 1);
                if (p != null)
                    return p;
            }
            return type.GetInterfaces().SelectMany(i => i.GetProperties()).FirstOrDefault(x => x.GetIndexParameters().Length == 1);
        }
    }
}
