// Stands in for Java.Interop's JniPeerMembers, JniArgumentValue and JniObjectReference: the member access that newer
// generated bindings use ("name.signature" strings), served by Java.Interop.JniRuntime.
using System;
using System.Runtime.InteropServices;
using Android.Runtime;

namespace Java.Interop
{
    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle) { Handle = handle; }
        public IntPtr Handle { get; }
    }

    /// <summary>One JNI argument, laid out as JValue.</summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct JniArgumentValue
    {
        [FieldOffset(0)] JValue value;

        public JniArgumentValue(bool value) : this() { this.value = new JValue(value); }
        public JniArgumentValue(int value) : this() { this.value = new JValue(value); }
        public JniArgumentValue(IntPtr value) : this() { this.value = new JValue(value); }
    }

    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            InstanceMethods = new JniInstanceMethods(this);
            StaticFields = new JniStaticFields(this);
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniInstanceMethods InstanceMethods { get; }
        public JniStaticFields StaticFields { get; }

        JavaClassInfo Class => JniRuntime.FindClass(JniPeerTypeName);

        unsafe object Call(IJavaObject self, string encodedMember, JniArgumentValue* parameters)
        {
            var dot = encodedMember.IndexOf('.');
            var (name, signature) = (encodedMember.Substring(0, dot), encodedMember.Substring(dot + 1));
            var target = self == null ? null : JniRuntime.Deref(self.Handle) ?? throw new ObjectDisposedException(self.GetType().Name);
            // The method is resolved by reflection on the C# Java side through JniRuntime.Call,
            // not through a JNI method ID, so that method's matching rules, not JNI's, decide
            // which method runs.
            return JniRuntime.Call(target, Class, name, signature, JniRuntime.ReadArguments(signature, (JValue*)parameters));
        }

        static JniObjectReference Ref(object javaValue) => new JniObjectReference(JniRuntime.NewRef(JniRuntime.JavaOf(javaValue)));

        public sealed class JniInstanceMethods
        {
            readonly JniPeerMembers _members;
            internal JniInstanceMethods(JniPeerMembers members) { _members = members; }

            public unsafe JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters)
            {
                var c = declaringType == _members.ManagedPeerType ? _members.Class : JniRuntime.ClassOf(declaringType);
                return Ref(JniRuntime.New(c, constructorSignature, JniRuntime.ReadArguments(constructorSignature, (JValue*)parameters)));
            }

            /// <summary>The Java constructor already ran in StartCreateInstance.</summary>
            public unsafe void FinishCreateInstance(string constructorSignature, IJavaObject self, JniArgumentValue* parameters) { }

            public unsafe JniObjectReference InvokeAbstractObjectMethod(string encodedMember, IJavaObject self, JniArgumentValue* parameters) => Ref(_members.Call(self, encodedMember, parameters));
            public unsafe JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaObject self, JniArgumentValue* parameters) => Ref(_members.Call(self, encodedMember, parameters));
            public unsafe void InvokeAbstractVoidMethod(string encodedMember, IJavaObject self, JniArgumentValue* parameters) => _members.Call(self, encodedMember, parameters);
            public unsafe void InvokeVirtualVoidMethod(string encodedMember, IJavaObject self, JniArgumentValue* parameters) => _members.Call(self, encodedMember, parameters);
            public unsafe bool InvokeAbstractBooleanMethod(string encodedMember, IJavaObject self, JniArgumentValue* parameters) => (bool)_members.Call(self, encodedMember, parameters);
            public unsafe int InvokeAbstractInt32Method(string encodedMember, IJavaObject self, JniArgumentValue* parameters) => (int)_members.Call(self, encodedMember, parameters);
            public unsafe int InvokeVirtualInt32Method(string encodedMember, IJavaObject self, JniArgumentValue* parameters) => (int)_members.Call(self, encodedMember, parameters);
        }

        /// <summary>Static fields of the Java side, found by their Java names.</summary>
        public sealed class JniStaticFields
        {
            readonly JniPeerMembers _members;
            internal JniStaticFields(JniPeerMembers members) { _members = members; }

            public JniObjectReference GetObjectValue(string encodedMember) => Ref(Get(encodedMember));

            object Get(string encodedMember)
            {
                // Only the part before the dot is used. The field is found by its C# name on the
                // class's Java side, and its declared type is never compared with the signature.
                // JNI's GetStaticFieldID, by contrast, needs both the name and the type signature
                // to match.
                var name = encodedMember.Substring(0, encodedMember.IndexOf('.'));
                var impl = _members.Class.Impl ?? throw new InvalidOperationException("java.lang.NoClassDefFoundError: " + _members.JniPeerTypeName);
                var field = impl.GetField(name) ?? throw new MissingFieldException("java.lang.NoSuchFieldError: " + _members.JniPeerTypeName + "." + name);
                return field.GetValue(null);
            }
        }
    }
}
