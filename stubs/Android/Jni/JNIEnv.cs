// Stands in for Mono.Android's JNIEnv, JValue, JNINativeWrapper and InputStreamAdapter (Android.Runtime): the JNI calls
// the generated bindings make, served by the handle table and the Java classes written in C# (Java.Interop.JniRuntime).
using System;
using System.Runtime.InteropServices;
using Java.Interop;

namespace Android.Runtime
{
    /// <summary>One JNI argument: a primitive or an object reference.</summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct JValue
    {
        [FieldOffset(0)] internal bool z;
        [FieldOffset(0)] internal sbyte b;
        [FieldOffset(0)] internal char c;
        [FieldOffset(0)] internal short s;
        [FieldOffset(0)] internal int i;
        [FieldOffset(0)] internal long j;
        [FieldOffset(0)] internal float f;
        [FieldOffset(0)] internal double d;
        [FieldOffset(0)] internal IntPtr l;

        public JValue(bool value) : this() { z = value; }
        public JValue(int value) : this() { i = value; }
        public JValue(IntPtr value) : this() { l = value; }
        public JValue(IJavaObject value) : this() { l = value == null ? IntPtr.Zero : value.Handle; }
    }

    public static class JNIEnv
    {
        public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle)
        {
            if (cachedJniClassHandle == IntPtr.Zero)
                cachedJniClassHandle = JniRuntime.NewRef(JniRuntime.FindClass(classname));
            return cachedJniClassHandle;
        }

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature) => JniRuntime.MethodId(Class(kls), name, signature);

        public static IntPtr GetStaticMethodID(IntPtr kls, string name, string signature) => JniRuntime.MethodId(Class(kls), name, signature);

        public static IntPtr NewString(string text) => JniRuntime.NewRef(text);

        /// <summary>A Java array of objects: the managed array itself when its items are managed-born.</summary>
        public static IntPtr NewArray<T>(T[] array) where T : IJavaObject => JniRuntime.NewRef(array);

        public static void DeleteLocalRef(IntPtr jobject) => JniRuntime.DeleteRef(jobject);

        public static IntPtr ToLocalJniHandle(IJavaObject value) => value == null ? IntPtr.Zero : JniRuntime.NewRef(JniRuntime.Deref(value.Handle));

        /// <summary>Creates the Java instance for a managed type (its nearest bound Java class).</summary>
        public static IntPtr StartCreateInstance(Type type, string jniCtorSignature) => Handle(JniRuntime.New(JniRuntime.ClassOf(type), jniCtorSignature, new object[0]));

        public static IntPtr StartCreateInstance(IntPtr jniClass, IntPtr constructorId)
        {
            var m = JniRuntime.Method(constructorId);
            return Handle(JniRuntime.New(m.Class, m.Signature, new object[0]));
        }

        /// <summary>The Java constructor already ran in StartCreateInstance.</summary>
        public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature) { }

        public static void FinishCreateInstance(IntPtr instance, IntPtr jniClass, IntPtr constructorId) { }

        public static unsafe IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod) => Handle(Call(jobject, jmethod, null));

        public static unsafe IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod) => CallObjectMethod(jobject, jmethod);

        public static unsafe IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod, JValue* parms) => Handle(Call(IntPtr.Zero, jmethod, parms));

        static unsafe object Call(IntPtr jobject, IntPtr jmethod, JValue* parms)
        {
            var m = JniRuntime.Method(jmethod);
            var target = jobject == IntPtr.Zero ? null : JniRuntime.Deref(jobject) ?? throw new NullReferenceException("java.lang.NullPointerException: " + m.Name);
            return JniRuntime.Call(target, m.Class, m.Name, m.Signature, JniRuntime.ReadArguments(m.Signature, parms));
        }

        static IntPtr Handle(object javaValue) => JniRuntime.NewRef(JniRuntime.JavaOf(javaValue));

        static JavaClassInfo Class(IntPtr kls) => JniRuntime.Deref(kls) as JavaClassInfo ?? throw new ArgumentException("not a class handle", nameof(kls));
    }

    public static class JNINativeWrapper
    {
        /// <summary>Native callbacks are called as they are; exceptions reach the Java-side caller.</summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    /// <summary>Hands a managed stream to Java as a java.io.InputStream (the Java side reads the stream itself).</summary>
    public static class InputStreamAdapter
    {
        public static IntPtr ToLocalJniHandle(System.IO.Stream value) => JniRuntime.NewRef(value);
    }
}
