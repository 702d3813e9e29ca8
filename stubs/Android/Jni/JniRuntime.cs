// Stands in for the Xamarin.Android runtime's JNI layer: the handle table, the Java classes (written in C#, marked
// [JavaClass]), method dispatch and the lookup of managed peers through Register attributes and type registrations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Android.Runtime;

namespace Java.Interop
{
    /// <summary>Marks a C# class as the Java side of a Java class; its methods carry the Java names in PascalCase.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class JavaClassAttribute : Attribute
    {
        public JavaClassAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>A java.lang.Class: the Java name and the C# type holding its Java side, if any.</summary>
    public sealed class JavaClassInfo
    {
        internal JavaClassInfo(string name, Type impl) { Name = name; Impl = impl; }
        public string Name { get; }
        public Type Impl { get; }
    }

    public static class JniRuntime
    {
        const BindingFlags AnyInstance = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly object Gate = new object();
        static readonly Dictionary<IntPtr, object> Refs = new Dictionary<IntPtr, object>();
        static readonly Dictionary<object, Java.Lang.Object> Peers = new Dictionary<object, Java.Lang.Object>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<string, JavaClassInfo> Classes = new Dictionary<string, JavaClassInfo>();
        static readonly Dictionary<string, Type> JavaSides = new Dictionary<string, Type>();
        static readonly Dictionary<string, Type> Registered = new Dictionary<string, Type>();
        static readonly HashSet<Assembly> Scanned = new HashSet<Assembly>();
        static readonly List<(JavaClassInfo Class, string Name, string Signature)> Methods = new List<(JavaClassInfo, string, string)>();
        static long _next = 0x10000;

        // ---- handle table ----

        public static IntPtr NewRef(object instance)
        {
            if (instance == null)
                return IntPtr.Zero;
            lock (Gate)
            {
                // Handles are keys into one process-wide table, counting up by four from 0x10000.
                // Unlike JNI references, they have no local or global kind, and nothing frees a
                // handle when a call returns, so each one lives until DeleteRef removes it.
                var handle = new IntPtr(_next += 4);
                Refs[handle] = instance;
                return handle;
            }
        }

        public static object Deref(IntPtr handle)
        {
            // A deleted or unknown handle gives null here, whereas JNI treats any use of a deleted
            // reference as an error.
            lock (Gate)
                return handle != IntPtr.Zero && Refs.TryGetValue(handle, out var o) ? o : null;
        }

        public static void DeleteRef(IntPtr handle)
        {
            lock (Gate)
                Refs.Remove(handle);
        }

        internal static void SetPeer(object instance, Java.Lang.Object peer)
        {
            lock (Gate)
                Peers.TryAdd(instance, peer);
        }

        internal static void RemovePeer(object instance, Java.Lang.Object peer)
        {
            lock (Gate)
                if (instance != null && Peers.TryGetValue(instance, out var p) && ReferenceEquals(p, peer))
                    Peers.Remove(instance);
        }

        /// <summary>The managed peer of a Java instance (for Java-side code reaching the Android parts of itself).</summary>
        public static Java.Lang.Object PeerOf(object instance)
        {
            lock (Gate)
                return instance != null && Peers.TryGetValue(instance, out var p) ? p : null;
        }

        /// <summary>The Java instance a managed object stands for (itself when it is managed-born).</summary>
        public static object JavaOf(object value) => value is IJavaObject j ? Deref(j.Handle) : value;

        // ---- peers ----

        internal static object GetPeer(IntPtr handle, JniHandleOwnership transfer, Type target)
        {
            var instance = Deref(handle);
            if (instance == null)
                return null;
            var existing = PeerOf(instance);
            if (existing != null && target.IsInstanceOfType(existing) || instance is IJavaObject && target.IsInstanceOfType(instance))
            {
                if (transfer != JniHandleOwnership.DoNotTransfer && handle != (existing ?? (IJavaObject)instance).Handle)
                    DeleteRef(handle);
                return existing != null && target.IsInstanceOfType(existing) ? existing : instance;
            }
            if (instance is IJavaObject)
                throw new InvalidCastException("java.lang.ClassCastException: " + instance.GetType() + " cannot be cast to " + target);
            var type = ManagedTypeFor(instance, target) ?? throw new InvalidCastException("No managed peer of type " + target + " for " + instance);
            return Activator.CreateInstance(type, AnyInstance, null, new object[] { handle, transfer }, null);
        }

        static Type ManagedTypeFor(object instance, Type target)
        {
            for (var t = instance.GetType(); t != null; t = t.BaseType)
            {
                var name = t.GetCustomAttribute<JavaClassAttribute>(false)?.Name;
                var managed = name == null ? null : LookupManaged(name);
                if (managed != null && target.IsAssignableFrom(managed))
                    return Concrete(managed);
            }
            return Concrete(target);
        }

        /// <summary>Interfaces and abstract classes are wrapped by their invokers, as the bindings name them.</summary>
        static Type Concrete(Type t)
        {
            if (t.IsInterface)
            {
                var invoker = t.GetCustomAttribute<RegisterAttribute>()?.Connector;
                return string.IsNullOrEmpty(invoker) ? null : t.Assembly.GetType(invoker.Replace('/', '+'));
            }
            return t.IsAbstract ? t.Assembly.GetType(t.FullName + "Invoker") : t;
        }

        /// <summary>The managed type bound to a Java class: the type registrations first, then the Register attributes.</summary>
        public static Type LookupManaged(string javaName)
        {
            Scan();
            var type = TypeManager.Lookup(javaName);
            if (type != null)
                return type;
            lock (Gate)
                return Registered.TryGetValue(javaName, out type) ? type : null;
        }

        static void Scan()
        {
            var stubs = typeof(RegisterAttribute).Assembly;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                lock (Gate)
                    if (asm.IsDynamic || !Scanned.Add(asm))
                        continue;
                if (asm != stubs && !asm.GetReferencedAssemblies().Any(a => a.Name == stubs.GetName().Name))
                    continue;
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                lock (Gate)
                    foreach (var t in types)
                    {
                        var side = t.GetCustomAttribute<JavaClassAttribute>(false);
                        if (side != null)
                            JavaSides[side.Name] = t;
                        var reg = t.GetCustomAttribute<RegisterAttribute>(false);
                        if (reg != null && (t.IsClass || t.IsInterface) && typeof(IJavaObject).IsAssignableFrom(t)
                            && !(Registered.TryGetValue(reg.Name, out var had) && had.IsAssignableFrom(t)))
                            Registered[reg.Name] = t;
                    }
                asm.GetType("Java.Interop.__TypeRegistrations")?.GetMethod("RegisterPackages", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.Invoke(null, null);
            }
        }

        // ---- classes and methods ----

        public static JavaClassInfo FindClass(string name)
        {
            Scan();
            lock (Gate)
            {
                if (!Classes.TryGetValue(name, out var c))
                    Classes[name] = c = new JavaClassInfo(name, JavaSides.TryGetValue(name, out var impl) ? impl : null);
                return c;
            }
        }

        /// <summary>The Java class of a managed type: its own or its nearest bound base's Register name.</summary>
        internal static JavaClassInfo ClassOf(Type managed)
        {
            for (var t = managed; t != null; t = t.BaseType)
            {
                var name = t.GetCustomAttribute<RegisterAttribute>(false)?.Name;
                if (name != null && FindClass(name).Impl != null)
                    return FindClass(name);
            }
            throw new InvalidOperationException("No Java class for " + managed);
        }

        internal static IntPtr MethodId(JavaClassInfo c, string name, string signature)
        {
            lock (Gate)
            {
                var i = Methods.IndexOf((c, name, signature));
                if (i < 0)
                    Methods.Add((c, name, signature));
                return new IntPtr(i < 0 ? Methods.Count : i + 1);
            }
        }

        internal static (JavaClassInfo Class, string Name, string Signature) Method(IntPtr id)
        {
            lock (Gate)
                return Methods[(int)id - 1];
        }

        /// <summary>Splits "(II)V" into the parameter descriptors and the return descriptor.</summary>
        public static (string[] Parameters, string Return) ParseSignature(string signature)
        {
            var list = new List<string>();
            var i = 1;
            while (signature[i] != ')')
            {
                var start = i;
                while (signature[i] == '[')
                    i++;
                i = signature[i] == 'L' ? signature.IndexOf(';', i) + 1 : i + 1;
                list.Add(signature.Substring(start, i - start));
            }
            return (list.ToArray(), signature.Substring(i + 1));
        }

        internal static unsafe object[] ReadArguments(string signature, JValue* args)
        {
            var ps = ParseSignature(signature).Parameters;
            var values = new object[ps.Length];
            for (var i = 0; i < ps.Length; i++)
                values[i] = ps[i][0] switch
                {
                    'Z' => args[i].z,
                    'B' => args[i].b,
                    'C' => args[i].c,
                    'S' => args[i].s,
                    'I' => args[i].i,
                    'J' => args[i].j,
                    'F' => args[i].f,
                    'D' => args[i].d,
                    _ => Deref(args[i].l),
                };
            return values;
        }

        /// <summary>Creates an instance of a Java class from its constructor signature.</summary>
        public static object New(JavaClassInfo c, string signature, object[] args)
        {
            // The Java error name appears only in the message of a .NET exception, whereas
            // Xamarin.Android raises such errors as Java.Lang.Throwable subclasses.
            var impl = c.Impl ?? throw new InvalidOperationException("java.lang.NoClassDefFoundError: " + c.Name);
            var ps = ParseSignature(signature).Parameters;
            var ctor = impl.GetConstructors(AnyInstance).FirstOrDefault(m => Fits(m.GetParameters(), ps))
                ?? throw new MissingMethodException("java.lang.NoSuchMethodError: " + c.Name + ".<init>" + signature);
            return Run(() => ctor.Invoke(Convert(ctor.GetParameters(), args)));
        }

        /// <summary>Calls a Java method: statically on a class, or on an instance (a Java-side object, or a managed
        /// object implementing a bound interface, reached through the connector its Register attribute names).</summary>
        public static object Call(object target, JavaClassInfo c, string name, string signature, object[] args)
        {
            var ps = ParseSignature(signature).Parameters;
            var pascal = char.ToUpperInvariant(name[0]) + name.Substring(1);
            if (target == null || !(target is IJavaObject))
            {
                var type = target?.GetType() ?? c.Impl ?? throw new InvalidOperationException("java.lang.NoClassDefFoundError: " + c.Name);
                var flags = BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static | BindingFlags.FlattenHierarchy : BindingFlags.Instance);
                // Unlike JNI, which needs the exact name and full descriptor, a method matches
                // here by its Java name or that name with a capital first letter, by parameter
                // count and by each primitive type. Any reference-type parameter accepts any
                // object or array descriptor, and the return descriptor is never checked, so the
                // first fitting method that reflection lists wins.
                var m = type.GetMethods(flags).FirstOrDefault(x => (x.Name == pascal || x.Name == name) && Fits(x.GetParameters(), ps))
                    ?? throw new MissingMethodException("java.lang.NoSuchMethodError: " + c?.Name + "." + name + signature);
                return Run(() => m.Invoke(target, Convert(m.GetParameters(), args)));
            }
            var t = target.GetType();
            var member = t.GetInterfaces().SelectMany(x => x.GetMethods()).Concat(t.GetMethods(AnyInstance))
                .Select(x => (Method: x, Reg: x.GetCustomAttribute<RegisterAttribute>()))
                .FirstOrDefault(x => x.Reg != null && x.Reg.Name == name && x.Reg.Signature == signature);
            if (member.Method == null)
                throw new MissingMethodException("java.lang.NoSuchMethodError: " + t + "." + name + signature);
            var connector = member.Reg.Connector ?? "";
            var colon = connector.IndexOf(':');
            var holder = colon < 0 ? member.Method.DeclaringType : Type.GetType(connector.Substring(colon + 1).Replace('/', '+'));
            var getter = holder?.GetMethod(colon < 0 ? connector : connector.Substring(0, colon), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            if (getter == null)
            {
                var impl = member.Method;
                if (impl.DeclaringType.IsInterface)
                {
                    var map = t.GetInterfaceMap(impl.DeclaringType);
                    impl = map.TargetMethods[Array.IndexOf(map.InterfaceMethods, impl)];
                }
                var mps = impl.GetParameters();
                return JavaOf(Run(() => impl.Invoke(target, args.Select((a, i) => a != null && ps[i][0] == 'L' ? GetPeer(NewRef(a), JniHandleOwnership.TransferLocalRef, mps[i].ParameterType) : a).ToArray())));
            }
            // The connector gives the native callback (n_Name) that an Android callable wrapper would call.
            var callback = (Delegate)getter.Invoke(null, null);
            var refs = new List<IntPtr>();
            IntPtr Ref(object o) { var h = NewRef(JavaOf(o)); refs.Add(h); return h; }
            // The JNIEnv pointer a real native callback receives is always IntPtr.Zero here, so a
            // callback that reads it gets no environment. The target and each object or array
            // argument are passed as fresh handles, which the finally block deletes after the
            // call.
            var native = new object[] { IntPtr.Zero, Ref(target) }.Concat(args.Select((a, i) => ps[i][0] == 'L' || ps[i][0] == '[' ? Ref(a) : a)).ToArray();
            try
            {
                var result = Run(() => callback.DynamicInvoke(native));
                if (result is IntPtr h && (signature.EndsWith(";") || signature.EndsWith("[")))
                {
                    var o = Deref(h);
                    DeleteRef(h);
                    return o;
                }
                return result;
            }
            finally
            {
                refs.ForEach(DeleteRef);
            }
        }

        static bool Fits(ParameterInfo[] parameters, string[] descriptors)
        {
            if (parameters.Length != descriptors.Length)
                return false;
            for (var i = 0; i < parameters.Length; i++)
            {
                var want = descriptors[i][0] switch
                {
                    'Z' => typeof(bool), 'B' => typeof(sbyte), 'C' => typeof(char), 'S' => typeof(short),
                    'I' => typeof(int), 'J' => typeof(long), 'F' => typeof(float), 'D' => typeof(double), _ => null,
                };
                if (want != null ? parameters[i].ParameterType != want : parameters[i].ParameterType.IsValueType)
                    return false;
            }
            return true;
        }

        /// <summary>Turns Java values into the C# parameter types (a managed object passed in stays itself).</summary>
        static object[] Convert(ParameterInfo[] parameters, object[] args) =>
            parameters.Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i]) ? args[i]
                : PeerOf(args[i]) is var peer && p.ParameterType.IsInstanceOfType(peer) ? peer
                : throw new ArgumentException("Java argument " + args[i] + " does not fit " + p.ParameterType)).ToArray();

        static object Run(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Throw(e.InnerException);
                throw;
            }
        }
    }
}

namespace Android.Runtime
{
    /// <summary>Maps Java class names to managed types per Java package, filled by the bindings' type registrations.</summary>
    public static class TypeManager
    {
        static readonly List<(string Package, Converter<string, Type> Lookup)> Packages = new List<(string, Converter<string, Type>)>();

        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
        {
            lock (Packages)
                for (var i = 0; i < packages.Length; i++)
                    Packages.Add((packages[i], lookups[i]));
        }

        /// <summary>Returns the managed name mapped to a Java name ("java/Name:Managed.Name", nested types written with '/').</summary>
        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            var prefix = javaType + ":";
            var entry = mappings.FirstOrDefault(m => m.StartsWith(prefix, StringComparison.Ordinal));
            return entry?.Substring(prefix.Length).Replace('/', '+');
        }

        internal static Type Lookup(string javaName)
        {
            var slash = javaName.LastIndexOf('/');
            var package = slash < 0 ? "" : javaName.Substring(0, slash);
            lock (Packages)
                return Packages.Where(p => p.Package == package).Select(p => p.Lookup(javaName)).FirstOrDefault(t => t != null);
        }
    }
}
