// Stands in for Android (Mono.Android / AndroidX / Material): Android.Content.Res Resources (ids by reflection over the app's Resource class, values from Resources/values*/*.xml), TypedArray, AssetManager, Configuration.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        private static Resources _system;
        private static Type _resourceClass;
        private readonly Dictionary<int, (string Type, string Name)> _byId = new Dictionary<int, (string, string)>();
        // Exact names first: ids may differ only by case (listview / listView); file references in XML are lower-case.
        private readonly Dictionary<string, int> _byName = new Dictionary<string, int>();
        private readonly Dictionary<string, int> _byNameIgnoreCase = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, XElement> _values = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The one resource table; rebuilt once the app's Resource class turns up if it was made before.</summary>
        public static Resources System => _system != null && (_system._app || ResourceClass == null) ? _system : _system = new Resources();
        private bool _app;
        /// <summary>Folder holding the res tree (layout/, values/...): AppContext.BaseDirectory/Resources unless set.</summary>
        public static string ResourceDirectory { get; set; } = global::System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string AssetDirectory { get; set; } = global::System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>The app's generated Resource class, found among the loaded assemblies.</summary>
        public static Type ResourceClass
        {
            get
            {
                if (_resourceClass != null) return _resourceClass;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    var found = types.FirstOrDefault(t => t.Name == "Resource" && t.Namespace != "Android" && t.GetNestedType("Layout") != null && t.GetNestedType("Id") != null);
                    if (found != null) return _resourceClass = found;
                }
                return null;
            }
        }

        protected Resources()
        {
            Index(typeof(Android.Resource), "android:");
            if (_app = ResourceClass != null) Index(ResourceClass, "");
            LoadValues();
        }

        public string PackageName => ResourceClass?.Namespace?.ToLowerInvariant() ?? "app";
        public AssetManager Assets { get; } = new AssetManager();
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        public Configuration Configuration { get; } = new Configuration();
        public Theme NewTheme() => new Theme(this);

        private static readonly Dictionary<string, string> TypeNames = new Dictionary<string, string>
        {
            ["Animation"] = "anim", ["Animator"] = "animator", ["Array"] = "array", ["Attribute"] = "attr", ["Boolean"] = "bool",
            ["Color"] = "color", ["Dimension"] = "dimen", ["Drawable"] = "drawable", ["Font"] = "font", ["Id"] = "id", ["Integer"] = "integer",
            ["Layout"] = "layout", ["Menu"] = "menu", ["Mipmap"] = "mipmap", ["Plurals"] = "plurals", ["Raw"] = "raw", ["String"] = "string",
            ["Style"] = "style", ["Xml"] = "xml",
        };

        private void Index(Type resource, string prefix)
        {
            foreach (var nested in resource.GetNestedTypes())
            {
                if (!TypeNames.TryGetValue(nested.Name, out var type)) continue;
                foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var id = (int)f.GetValue(null);
                    var name = prefix == "" ? f.Name : f.GetCustomAttribute<RegisterAttribute>()?.Name ?? char.ToLowerInvariant(f.Name[0]) + f.Name.Substring(1);
                    _byId.TryAdd(id, (type, prefix + name));
                    _byName.TryAdd(type + "/" + prefix + name, id);
                    _byNameIgnoreCase.TryAdd(type + "/" + prefix + name, id);
                }
            }
        }

        private void LoadValues()
        {
            if (!Directory.Exists(ResourceDirectory)) return;
            var dirs = Directory.GetDirectories(ResourceDirectory).Where(d => global::System.IO.Path.GetFileName(d).StartsWith("values"))
                .OrderBy(d => global::System.IO.Path.GetFileName(d) == "values" ? 0 : 1);
            foreach (var dir in dirs)
                foreach (var file in Directory.GetFiles(dir, "*.xml"))
                {
                    XDocument doc;
                    try { doc = XDocument.Load(file); } catch (Exception) { continue; }
                    foreach (var e in doc.Root.Elements())
                    {
                        var name = (string)e.Attribute("name");
                        if (name == null) continue;
                        var type = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                        type = type switch { "string-array" => "array", "integer-array" => "array", "declare-styleable" => "styleable", _ => type };
                        _values.TryAdd(type + "/" + name.Replace('.', '_'), e);
                    }
                }
        }

        // ---- names ----
        public (string Type, string Name)? Lookup(int id) => _byId.TryGetValue(id, out var e) ? e : ((string, string)?)null;
        public string GetResourceEntryName(int id) => Lookup(id) is { } e ? e.Name.Replace("android:", "") : throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var m = Regex.Match(name ?? "", @"^@?\+?(?:([\w.]+):)?(?:(\w+)/)?([\w.]+)$");
            if (!m.Success) return 0;
            var type = m.Groups[2].Success ? m.Groups[2].Value : defType;
            var pkg = m.Groups[1].Success ? m.Groups[1].Value : defPackage;
            var key = type + "/" + (pkg == "android" ? "android:" : "") + m.Groups[3].Value.Replace('.', '_');
            return _byName.TryGetValue(key, out var id) || _byNameIgnoreCase.TryGetValue(key, out id) ? id : 0;
        }

        /// <summary>Resolves "@type/name", "@android:type/name" and "@+id/name" to an id (0 when unknown).</summary>
        public int ResolveReference(string value) => value != null && value.StartsWith("@") ? GetIdentifier(value.TrimStart('@', '+'), null, null) : 0;

        // ---- values ----
        private XElement Value(int id, string type)
        {
            var e = Lookup(id);
            if (e == null || e.Value.Type != type && !(type == "color" && e.Value.Type == "drawable")) throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return _values.TryGetValue(e.Value.Type + "/" + e.Value.Name, out var x) ? x : null;
        }

        /// <summary>Follows "@type/name" references in a raw value until a literal.</summary>
        public string ResolveValue(string raw, int depth = 0)
        {
            if (raw == null || depth > 10 || !raw.StartsWith("@") || raw.StartsWith("@+")) return raw;
            var id = ResolveReference(raw);
            if (id == 0) return null;
            var e = Lookup(id).Value;
            if (e.Name.StartsWith("android:")) return null;
            return _values.TryGetValue(e.Type + "/" + e.Name, out var x) ? ResolveValue(x.Value.Trim(), depth + 1) : raw;
        }

        private string Raw(int id, string type)
        {
            var e = Lookup(id) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            if (e.Name.StartsWith("android:")) return null;
            var x = Value(id, type);
            if (x == null && type == "color") return ColorFromFile(e.Name);
            return x == null ? null : ResolveValue(x.Value.Trim());
        }

        private string ColorFromFile(string name)
        {
            var file = FindFile("color", name);
            if (file == null) return null;
            var items = XDocument.Load(file).Root.Elements("item").ToList();
            var def = items.LastOrDefault(i => !i.Attributes().Any(a => a.Name.LocalName.StartsWith("state_"))) ?? items.LastOrDefault();
            return ResolveValue(def?.Attributes().FirstOrDefault(a => a.Name.LocalName == "color")?.Value);
        }

        /// <summary>The file of a file-based resource (layout, drawable, color...), found without regard to case.</summary>
        public string FindFile(string type, string name)
        {
            if (!Directory.Exists(ResourceDirectory)) return null;
            foreach (var dir in Directory.GetDirectories(ResourceDirectory).Where(d => { var n = global::System.IO.Path.GetFileName(d); return n == type || n.StartsWith(type + "-"); })
                .OrderBy(d => global::System.IO.Path.GetFileName(d).Length))
            {
                var file = Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(global::System.IO.Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
                if (file != null) return file;
            }
            return null;
        }

        /// <summary>
        /// Gives empty text, not an exception, for every android: string, which Android would
        /// return. It does the same when the id is a string but no value element was loaded for it.
        /// </summary>
        public string GetString(int id) => Unescape(Raw(id, "string")) ?? "";
        public string GetString(int id, params Java.Lang.Object[] formatArgs) => Java.Lang.String.Format(GetString(id), formatArgs);
        public string GetText(int id) => GetString(id);
        public Color GetColor(int id) => ParseColorValue(Raw(id, "color"));
        /// <summary>
        /// The theme is ignored.
        /// </summary>
        public Color GetColor(int id, Theme theme) => GetColor(id);
        /// <summary>
        /// One color for all states: a selector file's default item becomes a single-state list
        /// rather than a list with its states.
        /// </summary>
        public ColorStateList GetColorStateList(int id) => ColorStateList.ValueOf(GetColor(id));
        public float GetDimension(int id) => ParseDimension(Raw(id, "dimen"), DisplayMetrics);
        /// <summary>
        /// Math.Round rounds halves to even, so 2.5 px gives 2 where Android gives 3. A small
        /// nonzero size such as 0.3 px gives 0 where Android gives 1.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));
        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);
        public bool GetBoolean(int id) => bool.TryParse(Raw(id, "bool"), out var b) && b;
        public int GetInteger(int id) => int.TryParse(Raw(id, "integer"), out var i) ? i : 0;
        public Drawable GetDrawable(int id) => DrawableFor(id);
        public Drawable GetDrawable(int id, Theme theme) => DrawableFor(id);
        public Stream OpenRawResource(int id) => File.OpenRead(FindFile(Lookup(id)?.Type ?? "raw", Lookup(id)?.Name ?? ""));

        internal Drawable DrawableFor(int id)
        {
            var e = Lookup(id) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            if (e.Type == "color") return new ColorDrawable(GetColor(id)) { ResourceId = id };
            if (_values.TryGetValue(e.Type + "/" + e.Name, out var x) && ResolveValue(x.Value.Trim()) is string v && v.StartsWith("#"))
                return new ColorDrawable(ParseColorValue(v)) { ResourceId = id };
            var file = FindFile(e.Type, e.Name);
            // Of a shape drawable only the solid color is read, and its corners, stroke, padding
            // and gradient are ignored. Other XML drawables fall through to a bitmap decode.
            if (file != null && file.EndsWith(".xml") && XDocument.Load(file).Root is XElement root && root.Name.LocalName == "shape")
            {
                var solid = root.Element("solid")?.Attributes().FirstOrDefault(a => a.Name.LocalName == "color")?.Value;
                return new GradientDrawable { Color = ParseColorValue(ResolveValue(solid)), ResourceId = id };
            }
            return new BitmapDrawable(this, BitmapFactory.DecodeResource(this, id)) { ResourceId = id, Name = e.Name };
        }

        private static string Unescape(string s) => s?.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n").Replace("\\@", "@");

        public static Color ParseColorValue(string value)
        {
            if (string.IsNullOrEmpty(value) || !value.StartsWith("#")) return Color.Transparent;
            var hex = value.Substring(1);
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6) hex = "ff" + hex;
            return new Color((int)uint.Parse(hex, NumberStyles.HexNumber));
        }

        public static float ParseDimension(string value, DisplayMetrics metrics)
        {
            var m = Regex.Match(value ?? "", @"^(-?[\d.]+)\s*(dp|dip|sp|px|pt|mm|in)?$");
            if (!m.Success) return 0;
            var n = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            return m.Groups[2].Value switch
            {
                "dp" or "dip" => n * metrics.Density,
                "sp" => n * metrics.ScaledDensity,
                "pt" => n * metrics.Xdpi / 72f,
                "mm" => n * metrics.Xdpi / 25.4f,
                "in" => n * metrics.Xdpi,
                _ => n,
            };
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        public class Theme : Java.Lang.Object
        {
            internal Theme(Resources resources) { Resources = resources; }
            public Resources Resources { get; }
            /// <summary>
            /// Defaults from the theme and from defStyleAttr and defStyleRes are ignored, as in
            /// TypedArray, so only attributes in the set are read.
            /// </summary>
            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(Resources, set, attrs);
            public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(Resources, null, attrs);
        }
    }

    /// <summary>Attribute values of one view, read through a styleable's attribute ids.</summary>
    public class TypedArray : Java.Lang.Object
    {
        private readonly Resources _resources;
        private readonly string[] _raw;

        /// <summary>
        /// Only values written in the attribute set are picked up. Android also fills unset
        /// attributes from the style and theme, but here they stay empty and so give the caller's
        /// default.
        /// </summary>
        public TypedArray(Resources resources, IAttributeSet set, int[] attrs)
        {
            _resources = resources;
            attrs ??= new int[0];
            _raw = new string[attrs.Length];
            if (set == null) return;
            for (var i = 0; i < attrs.Length; i++)
            {
                var entry = resources.Lookup(attrs[i]);
                if (entry == null) continue;
                var name = entry.Value.Name;
                var android = name.StartsWith("android:");
                if (android) name = name.Substring(8);
                for (var a = 0; a < set.AttributeCount; a++)
                {
                    if (set.GetAttributeName(a) != name) continue;
                    var isAndroidNs = set is XmlAttributeSet x && x.GetAttributeNamespace(a) == XmlAttributeSet.AndroidNamespace;
                    if (isAndroidNs != android) continue;
                    _raw[i] = set.GetAttributeValue(a);
                }
            }
        }

        public int Length() => _raw.Length;
        public bool HasValue(int index) => Get(index) != null;
        private string Get(int index) => index >= 0 && index < _raw.Length ? _resources.ResolveValue(_raw[index]) : null;

        public string GetString(int index) => Get(index);
        public string GetText(int index) => Get(index);
        public bool GetBoolean(int index, bool defValue) => bool.TryParse(Get(index), out var b) ? b : defValue;
        public int GetInt(int index, int defValue) => ParseInt(Get(index), defValue);
        public int GetInteger(int index, int defValue) => ParseInt(Get(index), defValue);
        public float GetFloat(int index, float defValue) => float.TryParse(Get(index), NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defValue;
        /// <summary>
        /// A reference to a color selector file resolves to no literal and gives the default, where
        /// Android returns the selector's default color.
        /// </summary>
        public Color GetColor(int index, Color defValue) => Get(index) is string s && s.StartsWith("#") ? Resources.ParseColorValue(s) : defValue;
        public int GetColor(int index, int defValue) => Get(index) is string s && s.StartsWith("#") ? Resources.ParseColorValue(s).ToArgb() : defValue;
        public ColorStateList GetColorStateList(int index) => HasValue(index) ? ColorStateList.ValueOf(GetColor(index, Color.Transparent)) : null;
        public float GetDimension(int index, float defValue) => HasValue(index) ? Resources.ParseDimension(Get(index), _resources.DisplayMetrics) : defValue;
        /// <summary>
        /// Rounds half to even as Resources.GetDimensionPixelSize does. Android rounds half up,
        /// with a one-pixel floor for nonzero sizes.
        /// </summary>
        public int GetDimensionPixelSize(int index, int defValue) => HasValue(index) ? (int)Math.Round(GetDimension(index, 0)) : defValue;
        public int GetDimensionPixelOffset(int index, int defValue) => HasValue(index) ? (int)GetDimension(index, 0) : defValue;
        public int GetResourceId(int index, int defValue) => index >= 0 && index < _raw.Length && _resources.ResolveReference(_raw[index]) is int id && id != 0 ? id : defValue;
        public Drawable GetDrawable(int index) => GetResourceId(index, 0) is int id && id != 0 ? _resources.GetDrawable(id) : Get(index) is string s && s.StartsWith("#") ? new ColorDrawable(Resources.ParseColorValue(s)) : null;
        /// <summary>
        /// Does nothing, so the array stays usable after recycling, which Android does not allow.
        /// </summary>
        public void Recycle() { }

        private static int ParseInt(string s, int def)
        {
            if (s == null) return def;
            if (int.TryParse(s, out var i)) return i;
            if (s.StartsWith("0x") && int.TryParse(s.Substring(2), NumberStyles.HexNumber, null, out i)) return i;
            return def;
        }
    }

    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(global::System.IO.Path.Combine(Resources.AssetDirectory, fileName));
        public Stream Open(string fileName, Access access) => Open(fileName);
        public string[] List(string path) => Directory.Exists(global::System.IO.Path.Combine(Resources.AssetDirectory, path))
            ? Directory.GetFileSystemEntries(global::System.IO.Path.Combine(Resources.AssetDirectory, path)).Select(global::System.IO.Path.GetFileName).ToArray()
            : new string[0];
        public enum Access { Unknown = 0 }
    }

    public enum Orientation { Portrait = 1, Landscape = 2 }

    [Flags]
    public enum ScreenLayout { SizeMask = 15, SizeNormal = 2, SizeLarge = 3 }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
        public float FontScale { get; set; } = 1;
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) { States = states; Colors = colors; }
        public int[][] States { get; }
        public int[] Colors { get; }
        public static ColorStateList ValueOf(Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
    }
}
