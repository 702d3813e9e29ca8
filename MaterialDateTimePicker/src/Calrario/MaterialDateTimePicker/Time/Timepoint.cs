/*
 * Exposes the Java Timepoint to C#: an hour, minute and second value that also implements
 * IParcelable. The nested TYPE wraps a Java enum whose HOUR, MINUTE and SECOND constants name one
 * of those parts, and TimepointLimiter takes them as its type and resolution arguments. The public
 * constructor creates the Java object from its three ints, and the getters read them back through
 * JNI.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Calrario.MaterialDateTimePicker.Time {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.calrario.materialdatetimepicker.time']/class[@name='Timepoint']"
	[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/time/Timepoint", DoNotGenerateAcw=true)]
	public partial class Timepoint : global::Java.Lang.Object, global::Android.OS.IParcelable {

		// Metadata.xml XPath class reference: path="/api/package[@name='com.calrario.materialdatetimepicker.time']/class[@name='Timepoint.TYPE']"
		[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/time/Timepoint$TYPE", DoNotGenerateAcw=true)]
		public sealed partial class TYPE : global::Java.Lang.Object {
			static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/time/Timepoint$TYPE", typeof (TYPE));
			public override global::Java.Interop.JniPeerMembers JniPeerMembers { get { return _members; } }
			/// <summary>
			/// Internal: enum values come only from the static fields below.
			/// </summary>
			internal TYPE (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Reads a static field by its "NAME.signature" id and wraps it; Hour, Minute and
			/// Second each call this on every access.
			/// </summary>
			static TYPE Field (string __id) => global::Java.Lang.Object.GetObject<TYPE> (_members.StaticFields.GetObjectValue (__id).Handle, JniHandleOwnership.TransferLocalRef)!;

			[Register ("HOUR")]
			public static global::Calrario.MaterialDateTimePicker.Time.Timepoint.TYPE Hour => Field ("HOUR.Lcom/calrario/materialdatetimepicker/time/Timepoint$TYPE;");

			[Register ("MINUTE")]
			public static global::Calrario.MaterialDateTimePicker.Time.Timepoint.TYPE Minute => Field ("MINUTE.Lcom/calrario/materialdatetimepicker/time/Timepoint$TYPE;");

			[Register ("SECOND")]
			public static global::Calrario.MaterialDateTimePicker.Time.Timepoint.TYPE Second => Field ("SECOND.Lcom/calrario/materialdatetimepicker/time/Timepoint$TYPE;");
		}

		static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/time/Timepoint", typeof (Timepoint));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected Timepoint (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Passes the three ints unchanged to the Java (III)V constructor. Timepoint(9, 5, 0) sends
		/// 9, 5 and 0, and no range check runs on the managed side.
		/// </summary>
		[Register (".ctor", "(III)V", "")]
		public unsafe Timepoint (int hour, int minute, int second) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "(III)V";
			// A set handle means the Java object already exists, so no second one is created.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue (hour);
			__args [1] = new JniArgumentValue (minute);
			__args [2] = new JniArgumentValue (second);
			// GetType() makes a managed subclass create an instance of its own Java class.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
		}

		/// <summary>
		/// Hour, Minute and Second are read from the Java object on each access and are not cached.
		/// </summary>
		public virtual unsafe int Hour {
			[Register ("getHour", "()I", "")]
			get { return _members.InstanceMethods.InvokeVirtualInt32Method ("getHour.()I", this, null); }
		}

		public virtual unsafe int Minute {
			[Register ("getMinute", "()I", "")]
			get { return _members.InstanceMethods.InvokeVirtualInt32Method ("getMinute.()I", this, null); }
		}

		public virtual unsafe int Second {
			[Register ("getSecond", "()I", "")]
			get { return _members.InstanceMethods.InvokeVirtualInt32Method ("getSecond.()I", this, null); }
		}
	}
}
