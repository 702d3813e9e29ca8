/*
 * Lets .NET code create and drive the Java date picker dialog fragment, and pass its two listener
 * callbacks between .NET and Java. Each managed method packs its arguments into a stack array of
 * JNI values in the order of the Java signature. It then calls the Java method by its
 * name-plus-signature key through the class's JniPeerMembers cache. Object arguments cross as raw
 * handles, with null sent as a zero handle, and returned objects come back as wrappers that own
 * the returned local reference. The invoker classes work both ways: their instance methods call a
 * Java listener from managed code, and their static n_ methods, reached through cached delegates,
 * let Java call a managed listener.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Calrario.MaterialDateTimePicker.Date {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/class[@name='DatePickerDialog']"
	// Its DatePickerController side is reached through JavaCast<IDatePickerController> ().
	[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/date/DatePickerDialog", DoNotGenerateAcw=true)]
	public partial class DatePickerDialog : global::Android.App.DialogFragment {

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerDialog.OnDateSetListener']"
		[Register ("com/calrario/materialdatetimepicker/date/DatePickerDialog$OnDateSetListener", "", "Calrario.MaterialDateTimePicker.Date.DatePickerDialog/IOnDateSetListenerInvoker")]
		public partial interface IOnDateSetListener : IJavaObject, IDisposable {
			// The month counts from 0, as java.util.Calendar does.
			[Register ("onDateSet", "(Lcom/calrario/materialdatetimepicker/date/DatePickerDialog;III)V", "GetOnDateSet_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_IIIHandler:Calrario.MaterialDateTimePicker.Date.DatePickerDialog/IOnDateSetListenerInvoker, MaterialDateTimePicker")]
			void OnDateSet (global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog view, int year, int monthOfYear, int dayOfMonth);
		}

		[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/date/DatePickerDialog$OnDateSetListener", DoNotGenerateAcw=true)]
		internal partial class IOnDateSetListenerInvoker : global::Java.Lang.Object, IOnDateSetListener {
			/// <summary>
			/// Caches the Java listener interface and its method IDs. The key string that OnDateSet
			/// passes to InvokeAbstractVoidMethod is looked up here and must match the Java name
			/// and signature exactly.
			/// </summary>
			static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/date/DatePickerDialog$OnDateSetListener", typeof (IOnDateSetListenerInvoker));
			public override global::Java.Interop.JniPeerMembers JniPeerMembers { get { return _members; } }
			/// <summary>
			/// Reports the invoker type itself. The runtime compares an instance's actual type
			/// against it to tell a plain wrapper from a managed subclass.
			/// </summary>
			protected override global::System.Type ThresholdType { get { return _members.ManagedPeerType; } }
			/// <summary>
			/// The runtime uses this to wrap a Java object that implements the listener. transfer
			/// says whether the wrapper takes over the reference passed in.
			/// </summary>
			public IOnDateSetListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

			/// <summary>
			/// Built once, on first demand, and then reused each time a managed listener's
			/// onDateSet is bound for Java.
			/// </summary>
			static Delegate cb_onDateSet_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_III;
			/// <summary>
			/// The Register attribute on OnDateSet names this method. The runtime calls it to get
			/// the native entry point when a managed class that implements the listener is exposed
			/// to Java.
			/// </summary>
			static Delegate GetOnDateSet_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_IIIHandler ()
			{
				if (cb_onDateSet_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_III == null)
					cb_onDateSet_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_III = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int, int, int>) n_OnDateSet_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_III);
				return cb_onDateSet_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_III;
			}

			/// <summary>
			/// Entry point that Java calls on a managed listener. The first two parameters are the
			/// JNI environment and the Java listener object; the rest are onDateSet's arguments in
			/// signature order.
			/// </summary>
			static void n_OnDateSet_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_III (IntPtr jnienv, IntPtr native__this, IntPtr native_view, int year, int monthOfYear, int dayOfMonth)
			{
				// DoNotTransfer is used because these references belong to the JNI call frame and
				// stay valid only until this method returns. The ! only silences the nullable
				// warning.
				var __this = global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.IOnDateSetListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// A zero view handle from Java becomes a null managed argument here.
				var view = global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog> (native_view, JniHandleOwnership.DoNotTransfer);
				__this.OnDateSet (view, year, monthOfYear, dayOfMonth);
			}

			/// <summary>
			/// Calls onDateSet on the wrapped Java listener, for example when managed code holds a
			/// listener that was created in Java.
			/// </summary>
			public unsafe void OnDateSet (global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog view, int year, int monthOfYear, int dayOfMonth)
			{
				const string __id = "onDateSet.(Lcom/calrario/materialdatetimepicker/date/DatePickerDialog;III)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				// Slots follow the signature (L...;III)V: the dialog handle comes first, then the
				// three ints. A null view is sent as a zero handle, which Java receives as null.
				__args [0] = new JniArgumentValue ((view == null) ? IntPtr.Zero : ((global::Java.Lang.Object) view).Handle);
				__args [1] = new JniArgumentValue (year);
				__args [2] = new JniArgumentValue (monthOfYear);
				__args [3] = new JniArgumentValue (dayOfMonth);
				// The abstract invocation always dispatches virtually, because the concrete Java
				// class behind the interface is not known here.
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			}
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerDialog.OnDateChangedListener']"
		[Register ("com/calrario/materialdatetimepicker/date/DatePickerDialog$OnDateChangedListener", "", "Calrario.MaterialDateTimePicker.Date.DatePickerDialog/IOnDateChangedListenerSupportInvoker")]
		public partial interface IOnDateChangedListenerSupport : IJavaObject, IDisposable {
			/// <summary>
			/// The ()V signature means Java passes no arguments. The named handler plays the same
			/// role as the onDateSet handler above.
			/// </summary>
			[Register ("onDateChanged", "()V", "GetOnDateChangedHandler:Calrario.MaterialDateTimePicker.Date.DatePickerDialog/IOnDateChangedListenerSupportInvoker, MaterialDateTimePicker")]
			void OnDateChanged ();
		}

		[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/date/DatePickerDialog$OnDateChangedListener", DoNotGenerateAcw=true)]
		internal partial class IOnDateChangedListenerSupportInvoker : global::Java.Lang.Object, IOnDateChangedListenerSupport {
			static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/date/DatePickerDialog$OnDateChangedListener", typeof (IOnDateChangedListenerSupportInvoker));
			public override global::Java.Interop.JniPeerMembers JniPeerMembers { get { return _members; } }
			protected override global::System.Type ThresholdType { get { return _members.ManagedPeerType; } }
			public IOnDateChangedListenerSupportInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

			static Delegate cb_onDateChanged;
			static Delegate GetOnDateChangedHandler ()
			{
				// Same lazy caching as for onDateSet: the wrapper delegate is created on the first
				// request and kept for later ones.
				if (cb_onDateChanged == null)
					cb_onDateChanged = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnDateChanged);
				return cb_onDateChanged;
			}

			static void n_OnDateChanged (IntPtr jnienv, IntPtr native__this)
			{
				// Resolves the Java receiver to its managed listener and forwards the call;
				// nothing is returned to Java.
				global::Java.Lang.Object.GetObject<IOnDateChangedListenerSupport> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.OnDateChanged ();
			}

			public unsafe void OnDateChanged ()
			{
				// A null argument pointer is enough because onDateChanged takes no parameters.
				_members.InstanceMethods.InvokeAbstractVoidMethod ("onDateChanged.()V", this, null);
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/class[@name='DatePickerDialog.Version']"
		[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/date/DatePickerDialog$Version", DoNotGenerateAcw=true)]
		public sealed partial class Version : global::Java.Lang.Object {
			static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/date/DatePickerDialog$Version", typeof (Version));
			public override global::Java.Interop.JniPeerMembers JniPeerMembers { get { return _members; } }
			internal Version (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Mirrors the Java static field VERSION_1 of this class.
			/// </summary>
			[Register ("VERSION_1")]
			public static global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.Version Version1 {
				// Each read fetches the static field again through JNI and wraps the returned
				// local reference, taking ownership of it. The ! only silences the nullable
				// warning.
				get { return global::Java.Lang.Object.GetObject<Version> (_members.StaticFields.GetObjectValue ("VERSION_1.Lcom/calrario/materialdatetimepicker/date/DatePickerDialog$Version;").Handle, JniHandleOwnership.TransferLocalRef)!; }
			}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/class[@name='DatePickerDialog.ScrollOrientation']"
		[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/date/DatePickerDialog$ScrollOrientation", DoNotGenerateAcw=true)]
		public sealed partial class ScrollOrientation : global::Java.Lang.Object {
			static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/date/DatePickerDialog$ScrollOrientation", typeof (ScrollOrientation));
			public override global::Java.Interop.JniPeerMembers JniPeerMembers { get { return _members; } }
			/// <summary>
			/// The runtime creates instances by wrapping an existing Java object, such as the one
			/// returned by a controller's GetScrollOrientation. This part declares nothing beyond
			/// the peer plumbing.
			/// </summary>
			internal ScrollOrientation (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}


		}

		/// <summary>
		/// One cache shared by every dialog instance, holding the Java class and the method IDs
		/// looked up by the key strings below. Its InvokeVirtual calls dispatch virtually for a
		/// plain wrapper. For a managed subclass they call the Java implementation non-virtually,
		/// so an override that calls base does not loop back into itself.
		/// </summary>
		static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/date/DatePickerDialog", typeof (DatePickerDialog));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Called by the runtime when a Java dialog already exists and needs a managed wrapper.
		/// </summary>
		protected DatePickerDialog (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/class[@name='DatePickerDialog']/constructor[@name='DatePickerDialog' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe DatePickerDialog () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "()V";
			// A non-zero handle here means Java created the object first and the runtime is only
			// attaching the managed peer, so no second Java instance is made.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;
			// Passing the actual runtime type lets a managed subclass get its own Java counterpart
			// class instead of the base Java class.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), null);
			// The handle is attached before FinishCreateInstance runs the Java constructor, so any
			// callbacks Java makes during construction can already find this managed object.
			// TransferLocalRef hands the creation's local reference to this wrapper.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		// Helpers of this partial class: every Java call below goes through one of them.
		unsafe void CallVoid (string __id, JniArgumentValue* __args) => _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		/// <summary>
		/// Takes ownership of the local reference that the Java method returns. A null Java result
		/// gives null, not a wrapper.
		/// </summary>
		unsafe T CallObject<T> (string __id, JniArgumentValue* __args) where T : class, IJavaObject => global::Java.Lang.Object.GetObject<T> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef);
		/// <summary>
		/// Turns a missing managed argument into a zero handle, which Java receives as null.
		/// </summary>
		static IntPtr HandleOf (IJavaObject o) => o == null ? IntPtr.Zero : o.Handle;

		[Register ("initialize", "(Lcom/calrario/materialdatetimepicker/date/DatePickerDialog$OnDateSetListener;III)V", "")]
		public virtual unsafe void Initialize (global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.IOnDateSetListener callBack, int year, int monthOfYear, int dayOfMonth)
		{
			// Slot order follows the signature: listener, then three ints. Swapping two int slots
			// would still compile but would deliver the values to the wrong Java parameters.
			JniArgumentValue* __args = stackalloc JniArgumentValue [4];
			__args [0] = new JniArgumentValue (HandleOf (callBack));
			__args [1] = new JniArgumentValue (year);
			__args [2] = new JniArgumentValue (monthOfYear);
			__args [3] = new JniArgumentValue (dayOfMonth);
			CallVoid ("initialize.(Lcom/calrario/materialdatetimepicker/date/DatePickerDialog$OnDateSetListener;III)V", __args);
		}

		[Register ("setVersion", "(Lcom/calrario/materialdatetimepicker/date/DatePickerDialog$Version;)V", "")]
		public virtual unsafe void SetVersion (global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.Version version)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (HandleOf (version));
			// Passing Version.Version1 sends the handle of the object held in that Java static
			// field.
			CallVoid ("setVersion.(Lcom/calrario/materialdatetimepicker/date/DatePickerDialog$Version;)V", __args);
		}

		[Register ("setYearRange", "(II)V", "")]
		public virtual unsafe void SetYearRange (int startYear, int endYear)
		{
			// startYear goes in slot 0 and endYear in slot 1, matching (II)V. Their order is not
			// checked on this side.
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue (startYear);
			__args [1] = new JniArgumentValue (endYear);
			CallVoid ("setYearRange.(II)V", __args);
		}

		[Register ("setHighlightedDays", "([Ljava/util/Calendar;)V", "")]
		public virtual unsafe void SetHighlightedDays (global::Java.Util.Calendar[] highlightedDays)
		{
			// Builds a Java Calendar array from the managed elements as a local reference, which
			// must be freed after the call.
			IntPtr native_highlightedDays = JNIEnv.NewArray (highlightedDays);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_highlightedDays);
				CallVoid ("setHighlightedDays.([Ljava/util/Calendar;)V", __args);
			} finally {
				// Runs even if the Java call throws, so each call releases its array reference and
				// repeated calls do not fill the local reference table.
				JNIEnv.DeleteLocalRef (native_highlightedDays);
			}
		}

		[Register ("setDateRangeLimiter", "(Lcom/calrario/materialdatetimepicker/date/DateRangeLimiter;)V", "")]
		public virtual unsafe void SetDateRangeLimiter (global::Calrario.MaterialDateTimePicker.Date.IDateRangeLimiter dateRangeLimiter)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// The limiter may be a managed IDateRangeLimiter implementation or a wrapper around a
			// Java one; in both cases only its handle crosses over.
			__args [0] = new JniArgumentValue (HandleOf (dateRangeLimiter));
			CallVoid ("setDateRangeLimiter.(Lcom/calrario/materialdatetimepicker/date/DateRangeLimiter;)V", __args);
		}

		[Register ("onCreateView", "(Landroid/view/LayoutInflater;Landroid/view/ViewGroup;Landroid/os/Bundle;)Landroid/view/View;", "")]
		public override unsafe global::Android.Views.View OnCreateView (global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, global::Android.OS.Bundle savedInstanceState)
		{
			// inflater, container and savedInstanceState go in that order. Any of them may be null
			// and is then sent as a zero handle.
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue (HandleOf (inflater));
			__args [1] = new JniArgumentValue (HandleOf (container));
			__args [2] = new JniArgumentValue (HandleOf (savedInstanceState));
			// Because this overrides the DialogFragment method, a managed subclass that calls base
			// here ends up in the Java dialog's own onCreateView rather than recursing.
			return CallObject<global::Android.Views.View> ("onCreateView.(Landroid/view/LayoutInflater;Landroid/view/ViewGroup;Landroid/os/Bundle;)Landroid/view/View;", __args);
		}
	}
}
