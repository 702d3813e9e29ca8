// Stands in for Android (Mono.Android / AndroidX / Material): Android.Util IAttributeSet (layout XML attributes), DisplayMetrics, TypedValue, Log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceURI, string name);
        int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue);
        int GetAttributeIntValue(string namespaceURI, string attribute, int defaultValue);
        bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue);
        int IdAttributeResourceValue(int defaultValue);
        string IdAttribute { get; }
        string ClassAttribute { get; }
        int StyleAttribute { get; }
    }

    /// <summary>The attributes of one layout XML element.</summary>
    public class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
        private readonly List<XAttribute> _attributes;

        public XmlAttributeSet(XElement element)
        {
            Element = element;
            _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
        }

        public XElement Element { get; }
        public int AttributeCount => _attributes.Count;
        public string GetAttributeName(int index) => _attributes[index].Name.LocalName;
        public string GetAttributeNamespace(int index) => _attributes[index].Name.NamespaceName;
        public string GetAttributeValue(int index) => _attributes[index].Value;

        /// <summary>Namespace null or empty matches any namespace.</summary>
        public string GetAttributeValue(string namespaceURI, string name) =>
            _attributes.FirstOrDefault(a => a.Name.LocalName == name && (string.IsNullOrEmpty(namespaceURI) || a.Name.NamespaceName == namespaceURI))?.Value;

        public int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue)
        {
            var id = Content.Res.Resources.System.ResolveReference(GetAttributeValue(namespaceURI, attribute));
            return id == 0 ? defaultValue : id;
        }

        public int GetAttributeIntValue(string namespaceURI, string attribute, int defaultValue) =>
            int.TryParse(GetAttributeValue(namespaceURI, attribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;

        public bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue) =>
            bool.TryParse(GetAttributeValue(namespaceURI, attribute), out var b) ? b : defaultValue;

        public string IdAttribute => GetAttributeValue(AndroidNamespace, "id");
        public int IdAttributeResourceValue(int defaultValue) => GetAttributeResourceValue(AndroidNamespace, "id", defaultValue);
        public string ClassAttribute => GetAttributeValue(null, "class");
        public int StyleAttribute => Content.Res.Resources.System.ResolveReference(GetAttributeValue("", "style"));
    }

    public abstract class Property : Java.Lang.Object
    {
        protected Property(string name) { Name = name; }
        public string Name { get; }
    }

    public enum ComplexUnitType { Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed defaults, not read from any display as on Android: a 411 by 731 pixel screen at
        /// density 1 (160 dpi), so one dp is one pixel.
        /// </summary>
        public float Density { get; set; } = 1f;
        public float ScaledDensity { get; set; } = 1f;
        public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Medium;
        public float Xdpi { get; set; } = 160f;
        public float Ydpi { get; set; } = 160f;
        public int WidthPixels { get; set; } = 411;
        public int HeightPixels { get; set; } = 731;
    }

    public enum DisplayMetricsDensity { Low = 120, Medium = 160, Tv = 213, Tvdpi = 213, High = 240, Xhigh = 320, Xxhigh = 480, Xxxhigh = 640 }

    public class TypedValue : Java.Lang.Object
    {
        public int Data;
        public int ResourceId;
        public int Type;

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            ComplexUnitType.Pt => value * metrics.Xdpi / 72f,
            ComplexUnitType.In => value * metrics.Xdpi,
            ComplexUnitType.Mm => value * metrics.Xdpi / 25.4f,
            _ => value,
        };
    }

    public enum LogPriority { Verbose = 2, Debug = 3, Info = 4, Warn = 5, Error = 6, Assert = 7 }

    public static class Log
    {
        /// <summary>Lowest priority written to standard error; the host may raise or lower it.</summary>
        public static LogPriority MinimumPriority { get; set; } = LogPriority.Assert;

        private static int Write(LogPriority p, string tag, string msg)
        {
            // With the default Assert threshold, Verbose through Error print nothing. The result
            // is always 0, whereas Android's Log returns the number of bytes written.
            if (p >= MinimumPriority) Console.Error.WriteLine($"{p.ToString()[0]}/{tag}: {msg}");
            return 0;
        }

        public static int Verbose(string tag, string msg) => Write(LogPriority.Verbose, tag, msg);
        public static int Debug(string tag, string msg) => Write(LogPriority.Debug, tag, msg);
        public static int Info(string tag, string msg) => Write(LogPriority.Info, tag, msg);
        public static int Warn(string tag, string msg) => Write(LogPriority.Warn, tag, msg);
        public static int Error(string tag, string msg) => Write(LogPriority.Error, tag, msg);
        public static int Error(string tag, string format, params object[] args) => Write(LogPriority.Error, tag, string.Format(format, args));
        public static int Debug(string tag, string format, params object[] args) => Write(LogPriority.Debug, tag, string.Format(format, args));
        public static int Info(string tag, string format, params object[] args) => Write(LogPriority.Info, tag, string.Format(format, args));
        public static int Warn(string tag, string format, params object[] args) => Write(LogPriority.Warn, tag, string.Format(format, args));
        public static int WriteLine(LogPriority priority, string tag, string msg) => Write(priority, tag, msg);
    }
}
