// Stands in for Android (Mono.Android / AndroidX / Material): Android.Views LayoutInflater, building view trees from Resources/layout/*.xml.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        /// <summary>Namespaces searched for a layout tag without dots; other stand-ins may add theirs.</summary>
        public static readonly List<string> ShortNameNamespaces = new List<string> { "Android.Widget", "Android.Views", "Android.Webkit" };
        /// <summary>Extra ways to map a tag to a view type, asked before the built-in ones.</summary>
        public static readonly List<Func<string, Type>> TypeResolvers = new List<Func<string, Type>>();

        private static readonly ConcurrentDictionary<string, Type> TypeCache = new ConcurrentDictionary<string, Type>();
        private static readonly ConcurrentDictionary<string, XDocument> Documents = new ConcurrentDictionary<string, XDocument>();
        private static readonly Dictionary<string, string> FrameworkLayouts = new Dictionary<string, string>
        {
            ["simple_list_item_single_choice"] = "<CheckedTextView xmlns:android='http://schemas.android.com/apk/res/android' android:id='@android:id/text1'/>",
            ["select_dialog_item"] = "<TextView xmlns:android='http://schemas.android.com/apk/res/android' android:id='@android:id/text1'/>",
        };

        protected LayoutInflater(Context context) { Context = context; }
        protected LayoutInflater(LayoutInflater original, Context newContext)
        {
            Context = newContext;
            Factory = original.Factory;
            Factory2 = original.Factory2;
        }

        internal static LayoutInflater Create(Context context) => new LayoutInflater(context);
        public static LayoutInflater From(Context context) => (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

        public Context Context { get; }
        public IFactory Factory { get; set; }
        public IFactory2 Factory2 { get; set; }
        public virtual LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(this, newContext);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var element = LoadLayout(Context?.Resources ?? Resources.System, resource);
            return Inflate(element, root, attachToRoot);
        }

        public static XElement LoadLayout(Resources res, int resource)
        {
            var entry = res.Lookup(resource);
            if (entry == null || entry.Value.Type != "layout") throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + " is not a layout");
            var name = entry.Value.Name;
            if (name.StartsWith("android:"))
                return FrameworkLayouts.TryGetValue(name.Substring(8), out var xml) ? XElement.Parse(xml) : throw new Resources.NotFoundException("framework layout " + name);
            var file = res.FindFile("layout", name) ?? throw new Resources.NotFoundException("layout file for " + name + " under " + Resources.ResourceDirectory);
            return Documents.GetOrAdd(file, f => XDocument.Load(f)).Root;
        }

        public View Inflate(XElement element, ViewGroup root, bool attachToRoot)
        {
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(element, root);
                return root;
            }
            var attrs = new XmlAttributeSet(element);
            var view = CreateViewFromTag(root, TagName(element), attrs);
            var lp = root?.GenerateLayoutParams(attrs);
            if (lp != null && !attachToRoot) view.LayoutParameters = lp;
            if (view is ViewGroup group) InflateChildren(element, group);
            view.OnFinishInflate();
            if (root != null && attachToRoot)
            {
                root.AddView(view, lp);
                return root;
            }
            return view;
        }

        private static string TagName(XElement e) => e.Name.LocalName == "view" ? (string)e.Attribute("class") : e.Name.LocalName;

        private void InflateChildren(XElement parentElement, ViewGroup parent)
        {
            foreach (var e in parentElement.Elements())
            {
                switch (e.Name.LocalName)
                {
                    case "requestFocus":
                        parent.RequestFocus();
                        continue;
                    case "tag":
                    case "data":
                        continue;
                    case "include":
                        var res = Context?.Resources ?? Resources.System;
                        var included = LoadLayout(res, res.ResolveReference((string)e.Attribute("layout")));
                        var before = parent.ChildCount;
                        Inflate(included, parent, true);
                        if (included.Name.LocalName != "merge" && parent.ChildCount > before)
                        {
                            var child = parent.GetChildAt(parent.ChildCount - 1);
                            var set = new XmlAttributeSet(e);
                            var id = set.IdAttributeResourceValue(View.NoId);
                            if (id != View.NoId) child.Id = id;
                            if (set.GetAttributeValue(XmlAttributeSet.AndroidNamespace, "visibility") is string vis)
                                child.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                            if (set.GetAttributeValue(XmlAttributeSet.AndroidNamespace, "layout_width") != null) child.LayoutParameters = parent.GenerateLayoutParams(set);
                        }
                        continue;
                }
                var attrs = new XmlAttributeSet(e);
                var view = CreateViewFromTag(parent, TagName(e), attrs);
                if (view is ViewGroup group) InflateChildren(e, group);
                parent.AddView(view, parent.GenerateLayoutParams(attrs));
                view.OnFinishInflate();
            }
        }

        private View CreateViewFromTag(View parent, string name, IAttributeSet attrs)
        {
            if (name == "fragment") name = "FrameLayout";
            var view = Factory2?.OnCreateView(parent, name, Context, attrs) ?? Factory?.OnCreateView(name, Context, attrs);
            return view ?? CreateViewFromTag(parent, name, Context, attrs);
        }

        /// <summary>Makes the view for a tag without asking the factories (factories may call this to get the plain view).</summary>
        public View CreateViewFromTag(View parent, string name, Context context, IAttributeSet attrs)
        {
            var type = ResolveViewType(name) ?? throw new InflateException("Binary XML: Error inflating class " + name);
            try
            {
                var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                if (ctor != null) return (View)ctor.Invoke(new object[] { context, attrs });
                ctor = type.GetConstructor(new[] { typeof(Context) }) ?? throw new InflateException("Binary XML: " + type.FullName + " has no (Context, IAttributeSet) constructor");
                return (View)ctor.Invoke(new object[] { context });
            }
            catch (TargetInvocationException e)
            {
                throw new InflateException("Binary XML: Error inflating class " + name, e.InnerException);
            }
        }

        /// <summary>Maps a layout tag to a view type: resolvers, short names, [Register] Java names, then .NET full names ignoring case.</summary>
        public static Type ResolveViewType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (TypeCache.TryGetValue(name, out var cached)) return cached;
            var type = TypeResolvers.Select(r => r(name)).FirstOrDefault(t => t != null);
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            var views = assemblies.SelectMany(LoadableTypes).Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            if (type == null && !name.Contains('.'))
                type = ShortNameNamespaces.Select(ns => views.FirstOrDefault(t => t.FullName == ns + "." + name)).FirstOrDefault(t => t != null);
            if (type == null)
            {
                var java = name.Replace('.', '/');
                type = views.FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>(false)?.Name == java)
                    ?? views.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase));
            }
            if (type != null) TypeCache[name] = type;
            return type;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly a)
        {
            if (a.IsDynamic) return Enumerable.Empty<Type>();
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        public interface IFactory : IJavaObject
        {
            View OnCreateView(string name, Context context, IAttributeSet attrs);
        }

        public interface IFactory2 : IFactory
        {
            View OnCreateView(View parent, string name, Context context, IAttributeSet attrs);
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
        public InflateException(string message, Exception inner) : base(message, inner) { }
    }
}
