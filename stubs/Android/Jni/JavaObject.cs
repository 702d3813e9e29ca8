// Stands in for Mono.Android's Java.Lang.Object and the JNI handle basics (Android.Runtime):
// every Java-backed object of the Android stand-in and of the bindings derives from Java.Lang.Object.
using System;
using Java.Interop;

namespace Android.Runtime
{
    /// <summary>Who owns a JNI reference handed to a wrapper.</summary>
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    /// <summary>Names the Java type or member a managed type or member binds to.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) : this(name) { Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
        public int ApiSince { get; set; }
    }

    /// <summary>Keeps members from the linker; nothing links here.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    public static class Extensions
    {
        /// <summary>Casts a Java object to a bound type, wrapping it in that type's peer when it is not one already.</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            if (instance == null || instance is TResult)
                return instance as TResult;
            return Java.Lang.Object.GetObject<TResult>(instance.Handle, JniHandleOwnership.DoNotTransfer)
                ?? throw new InvalidCastException(instance.GetType() + " is not " + typeof(TResult));
        }
    }
}

namespace Java.Lang
{
    [Android.Runtime.Register("java/lang/Object", DoNotGenerateAcw = true)]
    public class Object : Android.Runtime.IJavaObject
    {
        static readonly JniPeerMembers _members = new JniPeerMembers("java/lang/Object", typeof(Object));
        IntPtr _handle;

        /// <summary>A managed-born object: it is its own Java instance and gets a handle at once.</summary>
        public Object()
        {
            _handle = JniRuntime.NewRef(this);
            JniRuntime.SetPeer(this, this);
        }

        /// <summary>Wraps an existing Java instance; IntPtr.Zero leaves the handle for the binding to set.</summary>
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
            if (handle != IntPtr.Zero)
                SetHandle(handle, transfer);
        }

        public IntPtr Handle => _handle;

        public virtual JniPeerMembers JniPeerMembers => _members;

        protected virtual IntPtr ThresholdClass => IntPtr.Zero;

        protected virtual Type ThresholdType => GetType();

        protected void SetHandle(IntPtr value, Android.Runtime.JniHandleOwnership transfer)
        {
            _handle = value == IntPtr.Zero || transfer != Android.Runtime.JniHandleOwnership.DoNotTransfer ? value : JniRuntime.NewRef(JniRuntime.Deref(value));
            if (_handle != IntPtr.Zero)
                JniRuntime.SetPeer(JniRuntime.Deref(_handle), this);
        }

        public static T GetObject<T>(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) where T : class, Android.Runtime.IJavaObject
        {
            return JniRuntime.GetPeer(handle, transfer, typeof(T)) as T;
        }

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(double value) => new Double(value);

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, Android.Runtime.JniHandleOwnership transfer) where T : class, Android.Runtime.IJavaObject
        {
            return GetObject<T>(handle, transfer);
        }

        public override string ToString()
        {
            var instance = _handle == IntPtr.Zero ? null : JniRuntime.Deref(_handle);
            return instance == null || ReferenceEquals(instance, this) ? base.ToString() : instance.ToString();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Drops this wrapper's handle; a managed-born object leaves the handle table with it.</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_handle == IntPtr.Zero)
                return;
            JniRuntime.RemovePeer(JniRuntime.Deref(_handle), this);
            JniRuntime.DeleteRef(_handle);
            _handle = IntPtr.Zero;
        }
    }

}
