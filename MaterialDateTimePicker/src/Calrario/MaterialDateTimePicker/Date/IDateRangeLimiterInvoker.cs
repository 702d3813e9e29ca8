/*
 * Lets managed code query a Java date range limiter and lets Java call a managed one. Each member
 * follows the same four-part pattern as the controller invoker: a cached delegate, a handler
 * getter, a static n_ entry point, and an instance method that calls Java. It carries year bounds,
 * start and end Calendars, a year-month-day range test, and setToNearestDate, which maps one
 * Calendar to another. Each read or call is a fresh JNI round trip.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Calrario.MaterialDateTimePicker.Date {

	// Wraps a Java DateRangeLimiter; the n_ callbacks are what Java calls on a managed implementation.
	[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/date/DateRangeLimiter", DoNotGenerateAcw=true)]
	internal partial class IDateRangeLimiterInvoker : global::Java.Lang.Object, IDateRangeLimiter {

		static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/date/DateRangeLimiter", typeof (IDateRangeLimiterInvoker));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		public IDateRangeLimiterInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		/// <summary>
		/// Resolves the Java receiver to the managed limiter for each incoming call, without taking
		/// over the reference.
		/// </summary>
		static IDateRangeLimiter Self (IntPtr jnienv, IntPtr native__this) => global::Java.Lang.Object.GetObject<IDateRangeLimiter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;

		static Delegate cb_GetEndDate;
		static Delegate GetGetEndDateHandler () => cb_GetEndDate ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetEndDate);
		/// <summary>
		/// The managed result goes back to Java as a fresh local reference.
		/// </summary>
		static IntPtr n_GetEndDate (IntPtr jnienv, IntPtr native__this) => JNIEnv.ToLocalJniHandle (Self (jnienv, native__this).EndDate);
		/// <summary>
		/// Takes ownership of the local reference returned by getEndDate.
		/// </summary>
		public unsafe global::Java.Util.Calendar EndDate => global::Java.Lang.Object.GetObject<global::Java.Util.Calendar> (_members.InstanceMethods.InvokeAbstractObjectMethod ("getEndDate.()Ljava/util/Calendar;", this, null).Handle, JniHandleOwnership.TransferLocalRef)!;

		static Delegate cb_GetMaxYear;
		static Delegate GetGetMaxYearHandler () => cb_GetMaxYear ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMaxYear);
		static int n_GetMaxYear (IntPtr jnienv, IntPtr native__this) => Self (jnienv, native__this).MaxYear;
		/// <summary>
		/// MinYear and MaxYear read a Java int on every access.
		/// </summary>
		public unsafe int MaxYear => _members.InstanceMethods.InvokeAbstractInt32Method ("getMaxYear.()I", this, null);

		static Delegate cb_GetMinYear;
		static Delegate GetGetMinYearHandler () => cb_GetMinYear ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMinYear);
		static int n_GetMinYear (IntPtr jnienv, IntPtr native__this) => Self (jnienv, native__this).MinYear;
		public unsafe int MinYear => _members.InstanceMethods.InvokeAbstractInt32Method ("getMinYear.()I", this, null);

		static Delegate cb_GetStartDate;
		static Delegate GetGetStartDateHandler () => cb_GetStartDate ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetStartDate);
		static IntPtr n_GetStartDate (IntPtr jnienv, IntPtr native__this) => JNIEnv.ToLocalJniHandle (Self (jnienv, native__this).StartDate);
		public unsafe global::Java.Util.Calendar StartDate => global::Java.Lang.Object.GetObject<global::Java.Util.Calendar> (_members.InstanceMethods.InvokeAbstractObjectMethod ("getStartDate.()Ljava/util/Calendar;", this, null).Handle, JniHandleOwnership.TransferLocalRef)!;

		static Delegate cb_IsOutOfRange_III;
		static Delegate GetIsOutOfRange_IIIHandler () => cb_IsOutOfRange_III ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int, int, bool>) n_IsOutOfRange_III);
		/// <summary>
		/// The three ints arrive in the order year, month, day and are forwarded unchanged.
		/// </summary>
		static bool n_IsOutOfRange_III (IntPtr jnienv, IntPtr native__this, int year, int month, int day) => Self (jnienv, native__this).IsOutOfRange (year, month, day);
		public unsafe bool IsOutOfRange (int year, int month, int day)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue (year);
			__args [1] = new JniArgumentValue (month);
			__args [2] = new JniArgumentValue (day);
			return _members.InstanceMethods.InvokeAbstractBooleanMethod ("isOutOfRange.(III)Z", this, __args);
		}

		static Delegate cb_SetToNearestDate_Ljava_util_Calendar_;
		static Delegate GetSetToNearestDate_Ljava_util_Calendar_Handler () => cb_SetToNearestDate_Ljava_util_Calendar_ ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetToNearestDate_Ljava_util_Calendar_);
		/// <summary>
		/// The incoming Calendar is wrapped with DoNotTransfer because JNI owns it for the duration
		/// of the call. The managed result is returned as a new local reference.
		/// </summary>
		static IntPtr n_SetToNearestDate_Ljava_util_Calendar_ (IntPtr jnienv, IntPtr native__this, IntPtr native_day) => JNIEnv.ToLocalJniHandle (Self (jnienv, native__this).SetToNearestDate (global::Java.Lang.Object.GetObject<global::Java.Util.Calendar> (native_day, JniHandleOwnership.DoNotTransfer)));
		public unsafe global::Java.Util.Calendar SetToNearestDate (global::Java.Util.Calendar day)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null day is sent as a zero handle, which Java receives as null.
			__args [0] = new JniArgumentValue ((day == null) ? IntPtr.Zero : ((global::Java.Lang.Object) day).Handle);
			// Takes ownership of the returned Calendar's local reference. Whether that is the
			// object passed in or a new one depends on the Java implementation.
			return global::Java.Lang.Object.GetObject<global::Java.Util.Calendar> (_members.InstanceMethods.InvokeAbstractObjectMethod ("setToNearestDate.(Ljava/util/Calendar;)Ljava/util/Calendar;", this, __args).Handle, JniHandleOwnership.TransferLocalRef)!;
		}
	}
}
