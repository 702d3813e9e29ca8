// Stands in for MvvmCross.Binding: the text binding syntax of layout MvxBind attributes ("Text Name; Click Cmd, Converter=X, ConverterParameter=Y", "Visibility Visibility(IsBusy)") and converter/default-name lookup.
using System;
using System.Collections.Generic;
using System.Globalization;
using MvvmCross.Binding.Bindings;
using MvvmCross.Converters;

namespace MvvmCross.Binding
{
    public static class MvxBindingExtensions
    {
        // Filled by the platform: the target name used when a binding names none (Text for TextView, Click for Button...).
        public static readonly List<Func<object, string>> DefaultTargetNames = new List<Func<object, string>>();

        public static string DefaultTargetName(object target)
        {
            foreach (var rule in DefaultTargetNames)
                if (rule(target) is string name)
                    return name;
            return "Text";
        }

        public static IMvxValueConverter FindConverter(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            if (Mvx.IoCProvider.TryResolve<IMvxValueConverterLookup>(out var lookup) && lookup.Find(name) is IMvxValueConverter c)
                return c;
            Console.Error.WriteLine("MvxBind: no value converter named " + name);
            return null;
        }
    }

    public static class MvxBindingDescriptionParser
    {
        public static IEnumerable<MvxBindingDescription> Parse(string text)
        {
            foreach (var part in Split(text ?? string.Empty, ';'))
            {
                var trimmed = part.Trim();
                if (trimmed.Length == 0)
                    continue;
                var space = 0;
                while (space < trimmed.Length && !char.IsWhiteSpace(trimmed[space]) && trimmed[space] != ',') space++;
                var description = new MvxBindingDescription { TargetName = trimmed.Substring(0, space), SourcePath = string.Empty };
                var items = Split(trimmed.Substring(space), ',');
                for (var i = 0; i < items.Count; i++)
                {
                    var item = items[i].Trim();
                    var eq = IndexOutside(item, '=');
                    if (i == 0 && eq < 0)
                        ParseSource(description, item);
                    else if (eq > 0)
                        Apply(description, item.Substring(0, eq).Trim(), item.Substring(eq + 1).Trim());
                }
                yield return description;
            }
        }

        static void ParseSource(MvxBindingDescription description, string source)
        {
            var open = IndexOutside(source, '(');
            if (open > 0 && source.EndsWith(")", StringComparison.Ordinal))
            {
                description.Converter = MvxBindingExtensions.FindConverter(source.Substring(0, open).Trim());
                var args = Split(source.Substring(open + 1, source.Length - open - 2), ',');
                description.SourcePath = args.Count > 0 ? args[0].Trim() : string.Empty;
                if (args.Count > 1)
                    description.ConverterParameter = Literal(args[1].Trim());
            }
            else
                description.SourcePath = source == "." ? string.Empty : source;
        }

        static void Apply(MvxBindingDescription d, string key, string value)
        {
            if (key == "Converter")
                d.Converter = MvxBindingExtensions.FindConverter(value);
            else if (key == "ConverterParameter" || key == "CommandParameter")
                d.ConverterParameter = Literal(value);
            else if (key == "FallbackValue")
                d.FallbackValue = Literal(value);
            else if (key == "Mode")
                d.Mode = (MvxBindingMode)Enum.Parse(typeof(MvxBindingMode), value, true);
            if (key == "CommandParameter")
                d.Converter = new BindingContext.MvxCommandParameterValueConverter();
        }

        static object Literal(string value)
        {
            if (value.Length >= 2 && (value[0] == '\'' || value[0] == '"'))
                return value.Substring(1, value.Length - 2);
            if (bool.TryParse(value, out var b)) return b;
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return i;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : value == "null" ? null : (object)value;
        }

        static int IndexOutside(string s, char c)
        {
            var depth = 0;
            char quote = '\0';
            for (var i = 0; i < s.Length; i++)
            {
                var ch = s[i];
                if (quote != '\0') { if (ch == quote) quote = '\0'; continue; }
                if (ch == '\'' || ch == '"') quote = ch;
                else if (ch == c && depth == 0) return i;
                else if (ch == '(' || ch == '[') depth++;
                else if (ch == ')' || ch == ']') depth--;
            }
            return -1;
        }

        static List<string> Split(string s, char separator)
        {
            var parts = new List<string>();
            while (true)
            {
                var at = IndexOutside(s, separator);
                if (at < 0) { parts.Add(s); return parts; }
                parts.Add(s.Substring(0, at));
                s = s.Substring(at + 1);
            }
        }
    }
}
