/*
 * Exposes the Java time picker, a DialogFragment, to C#. Managed code creates it with the
 * no-argument constructor, which makes the Java object. It then sets it up with Initialize
 * (listener, start time, 24-hour flag), the Version property and SetTimepointLimiter, and the
 * framework calls OnCreateView. IOnTimeSetListener is the callback for a chosen time, and its
 * invoker routes calls both ways: from managed code to a Java listener, and from Java to a managed
 * one through n_OnTimeSet. AppVersion wraps the Java Version enum, whose constants are read from
 * static fields.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Calrario.MaterialDateTimePicker.Time {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.calrario.materialdatetimepicker.time']/class[@name='TimePickerDialog']"
	[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/time/TimePickerDialog", DoNotGenerateAcw=true)]
	public partial class TimePickerDialog : global::Android.App.DialogFragment {

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.calrario.materialdatetimepicker.time']/interface[@name='TimePickerDialog.OnTimeSetListener']"
		[Register ("com/calrario/materialdatetimepicker/time/TimePickerDialog$OnTimeSetListener", "", "Calrario.MaterialDateTimePicker.Time.TimePickerDialog/IOnTimeSetListenerInvoker")]
		public partial interface IOnTimeSetListener : IJavaObject, IDisposable {
			/// <summary>
			/// The third Register argument tells the runtime to fetch the callback delegate from
			/// GetOnTimeSet...Handler in IOnTimeSetListenerInvoker when a managed class implements
			/// this interface.
			/// </summary>
			[Register ("onTimeSet", "(Lcom/calrario/materialdatetimepicker/time/TimePickerDialog;III)V", "GetOnTimeSet_Lcom_calrario_materialdatetimepicker_time_TimePickerDialog_IIIHandler:Calrario.MaterialDateTimePicker.Time.TimePickerDialog/IOnTimeSetListenerInvoker, MaterialDateTimePicker")]
			void OnTimeSet (global::Calrario.MaterialDateTimePicker.Time.TimePickerDialog view, int hourOfDay, int minute, int second);
		}

		[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/time/TimePickerDialog$OnTimeSetListener", DoNotGenerateAcw=true)]
		internal partial class IOnTimeSetListenerInvoker : global::Java.Lang.Object, IOnTimeSetListener {
			/// <summary>
			/// Keyed by the listener interface's Java name and shared by every invoker instance.
			/// </summary>
			static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/time/TimePickerDialog$OnTimeSetListener", typeof (IOnTimeSetListenerInvoker));
			public override global::Java.Interop.JniPeerMembers JniPeerMembers { get { return _members; } }
			protected override global::System.Type ThresholdType { get { return _members.ManagedPeerType; } }
			/// <summary>
			/// Public so the runtime can wrap a Java listener handle in this class.
			/// </summary>
			public IOnTimeSetListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

			static Delegate cb_onTimeSet_Lcom_calrario_materialdatetimepicker_time_TimePickerDialog_III;
			static Delegate GetOnTimeSet_Lcom_calrario_materialdatetimepicker_time_TimePickerDialog_IIIHandler ()
			{
				// Built on the first request and reused after that; this is the explicit form of
				// the ??= pattern used for the limiter callbacks.
				if (cb_onTimeSet_Lcom_calrario_materialdatetimepicker_time_TimePickerDialog_III == null)
					cb_onTimeSet_Lcom_calrario_materialdatetimepicker_time_TimePickerDialog_III = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int, int, int>) n_OnTimeSet_Lcom_calrario_materialdatetimepicker_time_TimePickerDialog_III);
				return cb_onTimeSet_Lcom_calrario_materialdatetimepicker_time_TimePickerDialog_III;
			}

			/// <summary>
			/// Entry point for Java's onTimeSet on a managed listener: jnienv and native__this
			/// identify the call, and the rest are the Java arguments.
			/// </summary>
			static void n_OnTimeSet_Lcom_calrario_materialdatetimepicker_time_TimePickerDialog_III (IntPtr jnienv, IntPtr native__this, IntPtr native_view, int hourOfDay, int minute, int second)
			{
				// Both lookups use DoNotTransfer, as the references belong to the JNI caller.
				var __this = global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Time.TimePickerDialog.IOnTimeSetListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var view = global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Time.TimePickerDialog> (native_view, JniHandleOwnership.DoNotTransfer);
				// The three ints reach the listener unchanged; no range check happens here.
				__this.OnTimeSet (view, hourOfDay, minute, second);
			}

			/// <summary>
			/// Outbound path: calling OnTimeSet on this invoker runs onTimeSet on the wrapped Java
			/// listener.
			/// </summary>
			public unsafe void OnTimeSet (global::Calrario.MaterialDateTimePicker.Time.TimePickerDialog view, int hourOfDay, int minute, int second)
			{
				const string __id = "onTimeSet.(Lcom/calrario/materialdatetimepicker/time/TimePickerDialog;III)V";
				// Four slots in signature order: the dialog handle, then hour, minute and second.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue ((view == null) ? IntPtr.Zero : ((global::Java.Lang.Object) view).Handle);
				__args [1] = new JniArgumentValue (hourOfDay);
				__args [2] = new JniArgumentValue (minute);
				__args [3] = new JniArgumentValue (second);
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			}
		}

		// The Java enum TimePickerDialog$Version: named AppVersion here, as the Version property takes the name.
		[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/time/TimePickerDialog$Version", DoNotGenerateAcw=true)]
		public sealed partial class AppVersion : global::Java.Lang.Object {
			static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/time/TimePickerDialog$Version", typeof (AppVersion));
			public override global::Java.Interop.JniPeerMembers JniPeerMembers { get { return _members; } }
			/// <summary>
			/// Internal, so instances come only from the binding, here from the enum's static
			/// fields.
			/// </summary>
			internal AppVersion (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Each read fetches the VERSION_1 static field through JNI and wraps the returned
			/// reference.
			/// </summary>
			[Register ("VERSION_1")]
			public static global::Calrario.MaterialDateTimePicker.Time.TimePickerDialog.AppVersion Version1 {
				get { return global::Java.Lang.Object.GetObject<AppVersion> (_members.StaticFields.GetObjectValue ("VERSION_1.Lcom/calrario/materialdatetimepicker/time/TimePickerDialog$Version;").Handle, JniHandleOwnership.TransferLocalRef)!; }
			}

		}

		static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/time/TimePickerDialog", typeof (TimePickerDialog));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Runtime-facing constructor for wrapping a Java dialog that already exists.
		/// </summary>
		protected TimePickerDialog (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.calrario.materialdatetimepicker.time']/class[@name='TimePickerDialog']/constructor[@name='TimePickerDialog' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe TimePickerDialog () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The JNI signature of the Java no-argument constructor.
			const string __id = "()V";
			// A handle that is already set means the Java object exists for this instance, so a
			// second one is not created.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;
			// Passing this.GetType() lets a managed subclass create an instance of its own Java
			// class rather than a plain TimePickerDialog.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), null);
			// SetHandle links the new Java object to this wrapper and takes the local reference
			// before FinishCreateInstance completes construction.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		/// <summary>
		/// Maps null to IntPtr.Zero, the JNI null reference; the dialog's methods below use it for
		/// every reference argument.
		/// </summary>
		static IntPtr HandleOf (IJavaObject o) => o == null ? IntPtr.Zero : o.Handle;

		/// <summary>
		/// Arguments go in the order of the JNI signature (listener, III, Z). For example,
		/// Initialize(listener, 14, 30, 0, true) sends 14, 30, 0 and true. No value is checked on
		/// the managed side.
		/// </summary>
		[Register ("initialize", "(Lcom/calrario/materialdatetimepicker/time/TimePickerDialog$OnTimeSetListener;IIIZ)V", "")]
		public virtual unsafe void Initialize (global::Calrario.MaterialDateTimePicker.Time.TimePickerDialog.IOnTimeSetListener callback, int hourOfDay, int minute, int second, bool is24HourMode)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [5];
			__args [0] = new JniArgumentValue (HandleOf (callback));
			__args [1] = new JniArgumentValue (hourOfDay);
			__args [2] = new JniArgumentValue (minute);
			__args [3] = new JniArgumentValue (second);
			__args [4] = new JniArgumentValue (is24HourMode);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("initialize.(Lcom/calrario/materialdatetimepicker/time/TimePickerDialog$OnTimeSetListener;IIIZ)V", this, __args);
		}

		/// <summary>
		/// The getter wraps the Java Version value returned by getVersion; the setter passes the
		/// handle of value, and null is sent as Java null.
		/// </summary>
		public virtual unsafe global::Calrario.MaterialDateTimePicker.Time.TimePickerDialog.AppVersion Version {
			[Register ("getVersion", "()Lcom/calrario/materialdatetimepicker/time/TimePickerDialog$Version;", "")]
			get { return global::Java.Lang.Object.GetObject<AppVersion> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getVersion.()Lcom/calrario/materialdatetimepicker/time/TimePickerDialog$Version;", this, null).Handle, JniHandleOwnership.TransferLocalRef)!; }
			[Register ("setVersion", "(Lcom/calrario/materialdatetimepicker/time/TimePickerDialog$Version;)V", "")]
			set {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (HandleOf (value));
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setVersion.(Lcom/calrario/materialdatetimepicker/time/TimePickerDialog$Version;)V", this, __args);
			}
		}

		/// <summary>
		/// Only the limiter's handle is passed, and a null limiter goes to Java as null. The
		/// limiter may be a Java object wrapped by ITimepointLimiterInvoker or a managed
		/// implementation.
		/// </summary>
		[Register ("setTimepointLimiter", "(Lcom/calrario/materialdatetimepicker/time/TimepointLimiter;)V", "")]
		public virtual unsafe void SetTimepointLimiter (global::Calrario.MaterialDateTimePicker.Time.ITimepointLimiter limiter)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (HandleOf (limiter));
			_members.InstanceMethods.InvokeVirtualVoidMethod ("setTimepointLimiter.(Lcom/calrario/materialdatetimepicker/time/TimepointLimiter;)V", this, __args);
		}

		/// <summary>
		/// Forwards to the Java onCreateView. savedInstanceState may be null, as on a first
		/// creation, and is then sent as Java null. The returned View wraps a local reference that
		/// TransferLocalRef hands to the wrapper.
		/// </summary>
		[Register ("onCreateView", "(Landroid/view/LayoutInflater;Landroid/view/ViewGroup;Landroid/os/Bundle;)Landroid/view/View;", "")]
		public override unsafe global::Android.Views.View OnCreateView (global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, global::Android.OS.Bundle savedInstanceState)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue (HandleOf (inflater));
			__args [1] = new JniArgumentValue (HandleOf (container));
			__args [2] = new JniArgumentValue (HandleOf (savedInstanceState));
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("onCreateView.(Landroid/view/LayoutInflater;Landroid/view/ViewGroup;Landroid/os/Bundle;)Landroid/view/View;", this, __args);
			return global::Java.Lang.Object.GetObject<global::Android.Views.View> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
		}
	}
}
