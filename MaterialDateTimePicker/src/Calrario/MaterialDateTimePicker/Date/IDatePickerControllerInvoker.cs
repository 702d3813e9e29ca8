/*
 * Lets managed code call a Java object that implements the date picker controller interface. Each
 * member comes as a group of four: a lazily cached delegate field, a handler getter that creates
 * it, a static n_ entry point, and an instance member. The n_ entry point resolves the Java
 * receiver through Self and forwards to the managed implementation. The instance member calls the
 * Java method through the shared JniPeerMembers cache. Reads such as MinYear or SelectedDay cross
 * into Java on every access, and nothing is cached on the managed side. Object results go to Java
 * via ToLocalJniHandle, and results coming from Java are wrapped with ownership taken.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Calrario.MaterialDateTimePicker.Date {

	// Wraps a Java DatePickerController; the n_ callbacks are what Java calls on a managed implementation.
	[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/date/DatePickerController", DoNotGenerateAcw=true)]
	internal partial class IDatePickerControllerInvoker : global::Java.Lang.Object, IDatePickerController {

		/// <summary>
		/// One cache for all instances, holding the interface and the method IDs that are looked up
		/// by the name-plus-signature keys in the calls below.
		/// </summary>
		static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/date/DatePickerController", typeof (IDatePickerControllerInvoker));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports the invoker type, which the runtime compares with an instance's actual type.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The runtime calls this when a Java object implementing the controller needs a managed
		/// wrapper, for example after a JavaCast to IDatePickerController.
		/// </summary>
		public IDatePickerControllerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		/// <summary>
		/// Maps the Java receiver of an incoming call to its managed implementation, and every n_
		/// method below starts here. DoNotTransfer leaves the call-frame reference with JNI.
		/// </summary>
		static IDatePickerController Self (IntPtr jnienv, IntPtr native__this) => global::Java.Lang.Object.GetObject<IDatePickerController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;

		static Delegate cb_GetAccentColor;
		/// <summary>
		/// ??= builds the delegate only on the first request; later requests return the same
		/// instance. JNINativeWrapper.CreateDelegate wraps n_GetAccentColor so it can be registered
		/// as a JNI native method.
		/// </summary>
		static Delegate GetGetAccentColorHandler () => cb_GetAccentColor ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetAccentColor);
		static int n_GetAccentColor (IntPtr jnienv, IntPtr native__this) => Self (jnienv, native__this).AccentColor;
		/// <summary>
		/// Each read is a JNI call that returns the Java int unchanged; no value is kept between
		/// reads.
		/// </summary>
		public unsafe int AccentColor => _members.InstanceMethods.InvokeAbstractInt32Method ("getAccentColor.()I", this, null);

		static Delegate cb_GetEndDate;
		static Delegate GetGetEndDateHandler () => cb_GetEndDate ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetEndDate);
		/// <summary>
		/// The managed Calendar goes back to Java as a new local reference, which the JNI call
		/// frame releases after the native method returns.
		/// </summary>
		static IntPtr n_GetEndDate (IntPtr jnienv, IntPtr native__this) => JNIEnv.ToLocalJniHandle (Self (jnienv, native__this).EndDate);
		/// <summary>
		/// The wrapper takes ownership of the local reference that getEndDate returns. The ! only
		/// silences the nullable warning.
		/// </summary>
		public unsafe global::Java.Util.Calendar EndDate => global::Java.Lang.Object.GetObject<global::Java.Util.Calendar> (_members.InstanceMethods.InvokeAbstractObjectMethod ("getEndDate.()Ljava/util/Calendar;", this, null).Handle, JniHandleOwnership.TransferLocalRef)!;

		static Delegate cb_GetFirstDayOfWeek;
		static Delegate GetGetFirstDayOfWeekHandler () => cb_GetFirstDayOfWeek ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetFirstDayOfWeek);
		static int n_GetFirstDayOfWeek (IntPtr jnienv, IntPtr native__this) => Self (jnienv, native__this).FirstDayOfWeek;
		public unsafe int FirstDayOfWeek => _members.InstanceMethods.InvokeAbstractInt32Method ("getFirstDayOfWeek.()I", this, null);

		static Delegate cb_IsThemeDark;
		static Delegate GetIsThemeDarkHandler () => cb_IsThemeDark ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsThemeDark);
		static bool n_IsThemeDark (IntPtr jnienv, IntPtr native__this) => Self (jnienv, native__this).IsThemeDark;
		/// <summary>
		/// A Java boolean maps directly to bool through InvokeAbstractBooleanMethod.
		/// </summary>
		public unsafe bool IsThemeDark => _members.InstanceMethods.InvokeAbstractBooleanMethod ("isThemeDark.()Z", this, null);

		static Delegate cb_GetLocale;
		static Delegate GetGetLocaleHandler () => cb_GetLocale ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetLocale);
		static IntPtr n_GetLocale (IntPtr jnienv, IntPtr native__this) => JNIEnv.ToLocalJniHandle (Self (jnienv, native__this).Locale);
		/// <summary>
		/// Same pattern as EndDate: one JNI call per read, with the returned local reference owned
		/// by the new wrapper.
		/// </summary>
		public unsafe global::Java.Util.Locale Locale => global::Java.Lang.Object.GetObject<global::Java.Util.Locale> (_members.InstanceMethods.InvokeAbstractObjectMethod ("getLocale.()Ljava/util/Locale;", this, null).Handle, JniHandleOwnership.TransferLocalRef)!;

		static Delegate cb_GetMaxYear;
		static Delegate GetGetMaxYearHandler () => cb_GetMaxYear ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMaxYear);
		static int n_GetMaxYear (IntPtr jnienv, IntPtr native__this) => Self (jnienv, native__this).MaxYear;
		public unsafe int MaxYear => _members.InstanceMethods.InvokeAbstractInt32Method ("getMaxYear.()I", this, null);

		static Delegate cb_GetMinYear;
		static Delegate GetGetMinYearHandler () => cb_GetMinYear ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMinYear);
		static int n_GetMinYear (IntPtr jnienv, IntPtr native__this) => Self (jnienv, native__this).MinYear;
		public unsafe int MinYear => _members.InstanceMethods.InvokeAbstractInt32Method ("getMinYear.()I", this, null);

		static Delegate cb_GetSelectedDay;
		static Delegate GetGetSelectedDayHandler () => cb_GetSelectedDay ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSelectedDay);
		static IntPtr n_GetSelectedDay (IntPtr jnienv, IntPtr native__this) => JNIEnv.ToLocalJniHandle (Self (jnienv, native__this).SelectedDay);
		/// <summary>
		/// SelectedDay is the Java MonthAdapter.CalendarDay object, wrapped in the same way as the
		/// Calendar results. Callers get a wrapper around the Java object, not a managed copy of
		/// its fields.
		/// </summary>
		public unsafe global::Calrario.MaterialDateTimePicker.Date.MonthAdapter.CalendarDay SelectedDay => global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Date.MonthAdapter.CalendarDay> (_members.InstanceMethods.InvokeAbstractObjectMethod ("getSelectedDay.()Lcom/calrario/materialdatetimepicker/date/MonthAdapter$CalendarDay;", this, null).Handle, JniHandleOwnership.TransferLocalRef)!;

		static Delegate cb_GetStartDate;
		static Delegate GetGetStartDateHandler () => cb_GetStartDate ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetStartDate);
		static IntPtr n_GetStartDate (IntPtr jnienv, IntPtr native__this) => JNIEnv.ToLocalJniHandle (Self (jnienv, native__this).StartDate);
		public unsafe global::Java.Util.Calendar StartDate => global::Java.Lang.Object.GetObject<global::Java.Util.Calendar> (_members.InstanceMethods.InvokeAbstractObjectMethod ("getStartDate.()Ljava/util/Calendar;", this, null).Handle, JniHandleOwnership.TransferLocalRef)!;

		static Delegate cb_GetTimeZone;
		static Delegate GetGetTimeZoneHandler () => cb_GetTimeZone ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetTimeZone);
		static IntPtr n_GetTimeZone (IntPtr jnienv, IntPtr native__this) => JNIEnv.ToLocalJniHandle (Self (jnienv, native__this).TimeZone);
		public unsafe global::Java.Util.TimeZone TimeZone => global::Java.Lang.Object.GetObject<global::Java.Util.TimeZone> (_members.InstanceMethods.InvokeAbstractObjectMethod ("getTimeZone.()Ljava/util/TimeZone;", this, null).Handle, JniHandleOwnership.TransferLocalRef)!;

		static Delegate cb_GetScrollOrientation;
		static Delegate GetGetScrollOrientationHandler () => cb_GetScrollOrientation ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetScrollOrientation);
		/// <summary>
		/// ScrollOrientation and Version are exposed as methods rather than properties, but they
		/// cross JNI exactly like the object-valued properties above.
		/// </summary>
		static IntPtr n_GetScrollOrientation (IntPtr jnienv, IntPtr native__this) => JNIEnv.ToLocalJniHandle (Self (jnienv, native__this).GetScrollOrientation ());
		public unsafe global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.ScrollOrientation GetScrollOrientation ()
		{
			return global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.ScrollOrientation> (_members.InstanceMethods.InvokeAbstractObjectMethod ("getScrollOrientation.()Lcom/calrario/materialdatetimepicker/date/DatePickerDialog$ScrollOrientation;", this, null).Handle, JniHandleOwnership.TransferLocalRef)!;
		}

		static Delegate cb_GetVersion;
		static Delegate GetGetVersionHandler () => cb_GetVersion ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetVersion);
		static IntPtr n_GetVersion (IntPtr jnienv, IntPtr native__this) => JNIEnv.ToLocalJniHandle (Self (jnienv, native__this).GetVersion ());
		public unsafe global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.Version GetVersion ()
		{
			return global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.Version> (_members.InstanceMethods.InvokeAbstractObjectMethod ("getVersion.()Lcom/calrario/materialdatetimepicker/date/DatePickerDialog$Version;", this, null).Handle, JniHandleOwnership.TransferLocalRef)!;
		}

		static Delegate cb_IsHighlighted_III;
		static Delegate GetIsHighlighted_IIIHandler () => cb_IsHighlighted_III ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int, int, bool>) n_IsHighlighted_III);
		/// <summary>
		/// Java passes year, month and day as plain ints in that order, and they reach the managed
		/// IsHighlighted unchanged.
		/// </summary>
		static bool n_IsHighlighted_III (IntPtr jnienv, IntPtr native__this, int year, int month, int day) => Self (jnienv, native__this).IsHighlighted (year, month, day);
		public unsafe bool IsHighlighted (int year, int month, int day)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue (year);
			__args [1] = new JniArgumentValue (month);
			__args [2] = new JniArgumentValue (day);
			// Slots 0 to 2 must match (III)Z. For example, IsHighlighted (y, 5, 9) sends 5 as the
			// month and 9 as the day.
			return _members.InstanceMethods.InvokeAbstractBooleanMethod ("isHighlighted.(III)Z", this, __args);
		}

		static Delegate cb_IsOutOfRange_III;
		static Delegate GetIsOutOfRange_IIIHandler () => cb_IsOutOfRange_III ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int, int, bool>) n_IsOutOfRange_III);
		static bool n_IsOutOfRange_III (IntPtr jnienv, IntPtr native__this, int year, int month, int day) => Self (jnienv, native__this).IsOutOfRange (year, month, day);
		public unsafe bool IsOutOfRange (int year, int month, int day)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue (year);
			__args [1] = new JniArgumentValue (month);
			__args [2] = new JniArgumentValue (day);
			// Same packing as IsHighlighted; only the method key differs.
			return _members.InstanceMethods.InvokeAbstractBooleanMethod ("isOutOfRange.(III)Z", this, __args);
		}

		static Delegate cb_OnDayOfMonthSelected_III;
		static Delegate GetOnDayOfMonthSelected_IIIHandler () => cb_OnDayOfMonthSelected_III ??= JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int, int>) n_OnDayOfMonthSelected_III);
		/// <summary>
		/// Void callbacks return nothing to Java. The three ints are forwarded in the order year,
		/// month, day.
		/// </summary>
		static void n_OnDayOfMonthSelected_III (IntPtr jnienv, IntPtr native__this, int year, int month, int day) => Self (jnienv, native__this).OnDayOfMonthSelected (year, month, day);
		public unsafe void OnDayOfMonthSelected (int year, int month, int day)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue (year);
			__args [1] = new JniArgumentValue (month);
			__args [2] = new JniArgumentValue (day);
			_members.InstanceMethods.InvokeAbstractVoidMethod ("onDayOfMonthSelected.(III)V", this, __args);
		}

		static Delegate cb_OnYearSelected_I;
		static Delegate GetOnYearSelected_IHandler () => cb_OnYearSelected_I ??= JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_OnYearSelected_I);
		/// <summary>
		/// The single int argument is forwarded unchanged.
		/// </summary>
		static void n_OnYearSelected_I (IntPtr jnienv, IntPtr native__this, int year) => Self (jnienv, native__this).OnYearSelected (year);
		public unsafe void OnYearSelected (int year)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (year);
			// One slot, matching the (I)V signature.
			_members.InstanceMethods.InvokeAbstractVoidMethod ("onYearSelected.(I)V", this, __args);
		}

		static Delegate cb_RegisterOnDateChangedListener_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_OnDateChangedListener_;
		static Delegate GetRegisterOnDateChangedListener_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_OnDateChangedListener_Handler () => cb_RegisterOnDateChangedListener_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_OnDateChangedListener_ ??= JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_RegisterOnDateChangedListener_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_OnDateChangedListener_);
		/// <summary>
		/// The listener handle from Java is wrapped without taking ownership, and a zero handle
		/// reaches the managed method as null.
		/// </summary>
		static void n_RegisterOnDateChangedListener_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_OnDateChangedListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener) => Self (jnienv, native__this).RegisterOnDateChangedListener (global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.IOnDateChangedListenerSupport> (native_listener, JniHandleOwnership.DoNotTransfer));
		public unsafe void RegisterOnDateChangedListener (global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.IOnDateChangedListenerSupport listener)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A managed listener is passed by its Java handle, and null is sent as a zero handle.
			// The cast to Java.Lang.Object requires the listener object to derive from that class.
			__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			_members.InstanceMethods.InvokeAbstractVoidMethod ("registerOnDateChangedListener.(Lcom/calrario/materialdatetimepicker/date/DatePickerDialog$OnDateChangedListener;)V", this, __args);
		}

		static Delegate cb_TryVibrate;
		static Delegate GetTryVibrateHandler () => cb_TryVibrate ??= JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TryVibrate);
		static void n_TryVibrate (IntPtr jnienv, IntPtr native__this) => Self (jnienv, native__this).TryVibrate ();
		public unsafe void TryVibrate ()
		{
			// No arguments are passed, so the argument pointer is null.
			_members.InstanceMethods.InvokeAbstractVoidMethod ("tryVibrate.()V", this, null);
		}

		static Delegate cb_UnregisterOnDateChangedListener_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_OnDateChangedListener_;
		static Delegate GetUnregisterOnDateChangedListener_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_OnDateChangedListener_Handler () => cb_UnregisterOnDateChangedListener_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_OnDateChangedListener_ ??= JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_UnregisterOnDateChangedListener_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_OnDateChangedListener_);
		/// <summary>
		/// Mirrors the register path: the listener is wrapped the same way and forwarded to
		/// UnregisterOnDateChangedListener.
		/// </summary>
		static void n_UnregisterOnDateChangedListener_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_OnDateChangedListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener) => Self (jnienv, native__this).UnregisterOnDateChangedListener (global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.IOnDateChangedListenerSupport> (native_listener, JniHandleOwnership.DoNotTransfer));
		public unsafe void UnregisterOnDateChangedListener (global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.IOnDateChangedListenerSupport listener)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// Same null handling and cast requirement as RegisterOnDateChangedListener.
			__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			_members.InstanceMethods.InvokeAbstractVoidMethod ("unregisterOnDateChangedListener.(Lcom/calrario/materialdatetimepicker/date/DatePickerDialog$OnDateChangedListener;)V", this, __args);
		}
	}
}
