/*
 * Carries calls across JNI in both directions for the four TimepointLimiter members: IsAmDisabled,
 * IsPmDisabled, IsOutOfRange and RoundToNearest. A managed call on this class packs its arguments
 * as JNI values and invokes the interface method on the wrapped Java object. A call from Java goes
 * to a Get...Handler, which builds the matching n_ delegate and caches it in its cb_ field. The n_
 * method turns raw handles into managed wrappers, finds the managed implementation with Self and
 * returns its result to Java.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Calrario.MaterialDateTimePicker.Time {

	// Wraps a Java TimepointLimiter; the n_ callbacks are what Java calls on a managed implementation.
	[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/time/TimepointLimiter", DoNotGenerateAcw=true)]
	internal partial class ITimepointLimiterInvoker : global::Java.Lang.Object, ITimepointLimiter {

		/// <summary>
		/// Keyed by the interface's Java name, so method IDs are looked up on TimepointLimiter
		/// itself.
		/// </summary>
		static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/time/TimepointLimiter", typeof (ITimepointLimiterInvoker));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		public ITimepointLimiterInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		/// <summary>
		/// DoNotTransfer, because native__this belongs to the JNI caller and the wrapper must not
		/// release it. Returns the managed object registered for that Java instance.
		/// </summary>
		static ITimepointLimiter Self (IntPtr jnienv, IntPtr native__this) => global::Java.Lang.Object.GetObject<ITimepointLimiter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;

		/// <summary>
		/// Null until the handler is first requested; after that the same delegate is handed out.
		/// </summary>
		static Delegate cb_IsAmDisabled;
		/// <summary>
		/// ??= builds the delegate only once, with the (env, this) -&gt; bool shape that the
		/// isAmDisabled ()Z callback needs.
		/// </summary>
		static Delegate GetIsAmDisabledHandler () => cb_IsAmDisabled ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsAmDisabled);
		/// <summary>
		/// The first IntPtr is the JNI environment and the second is the Java object being called;
		/// the managed bool goes straight back as the JNI result.
		/// </summary>
		static bool n_IsAmDisabled (IntPtr jnienv, IntPtr native__this) => Self (jnienv, native__this).IsAmDisabled;
		/// <summary>
		/// InvokeAbstractBooleanMethod dispatches through the interface method, so whichever Java
		/// class implements it answers.
		/// </summary>
		public unsafe bool IsAmDisabled => _members.InstanceMethods.InvokeAbstractBooleanMethod ("isAmDisabled.()Z", this, null);

		static Delegate cb_IsPmDisabled;
		static Delegate GetIsPmDisabledHandler () => cb_IsPmDisabled ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsPmDisabled);
		static bool n_IsPmDisabled (IntPtr jnienv, IntPtr native__this) => Self (jnienv, native__this).IsPmDisabled;
		/// <summary>
		/// Same pattern as IsAmDisabled: no arguments and one JNI boolean back.
		/// </summary>
		public unsafe bool IsPmDisabled => _members.InstanceMethods.InvokeAbstractBooleanMethod ("isPmDisabled.()Z", this, null);

		static Delegate cb_IsOutOfRange_Lcom_calrario_materialdatetimepicker_time_Timepoint_ILcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_;
		static Delegate GetIsOutOfRange_Lcom_calrario_materialdatetimepicker_time_Timepoint_ILcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_Handler () => cb_IsOutOfRange_Lcom_calrario_materialdatetimepicker_time_Timepoint_ILcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_ ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int, IntPtr, bool>) n_IsOutOfRange_Lcom_calrario_materialdatetimepicker_time_Timepoint_ILcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_);
		/// <summary>
		/// point and resolution become managed wrappers with DoNotTransfer, since Java keeps those
		/// references; index passes through unchanged.
		/// </summary>
		static bool n_IsOutOfRange_Lcom_calrario_materialdatetimepicker_time_Timepoint_ILcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_ (IntPtr jnienv, IntPtr native__this, IntPtr native_point, int index, IntPtr native_resolution) => Self (jnienv, native__this).IsOutOfRange (global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Time.Timepoint> (native_point, JniHandleOwnership.DoNotTransfer), index, global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Time.Timepoint.TYPE> (native_resolution, JniHandleOwnership.DoNotTransfer));
		public unsafe bool IsOutOfRange (global::Calrario.MaterialDateTimePicker.Time.Timepoint point, int index, global::Calrario.MaterialDateTimePicker.Time.Timepoint.TYPE resolution)
		{
			// Slots follow the JNI signature order: Timepoint, int, Timepoint$TYPE.
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			// A null managed argument is sent as IntPtr.Zero, which Java sees as null.
			__args [0] = new JniArgumentValue ((point == null) ? IntPtr.Zero : ((global::Java.Lang.Object) point).Handle);
			__args [1] = new JniArgumentValue (index);
			__args [2] = new JniArgumentValue ((resolution == null) ? IntPtr.Zero : ((global::Java.Lang.Object) resolution).Handle);
			return _members.InstanceMethods.InvokeAbstractBooleanMethod ("isOutOfRange.(Lcom/calrario/materialdatetimepicker/time/Timepoint;ILcom/calrario/materialdatetimepicker/time/Timepoint$TYPE;)Z", this, __args);
		}

		static Delegate cb_RoundToNearest_Lcom_calrario_materialdatetimepicker_time_Timepoint_Lcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_Lcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_;
		static Delegate GetRoundToNearest_Lcom_calrario_materialdatetimepicker_time_Timepoint_Lcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_Lcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_Handler () => cb_RoundToNearest_Lcom_calrario_materialdatetimepicker_time_Timepoint_Lcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_Lcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_ ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_RoundToNearest_Lcom_calrario_materialdatetimepicker_time_Timepoint_Lcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_Lcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_);
		/// <summary>
		/// JNIEnv.ToLocalJniHandle turns the managed result into a fresh local JNI reference, and
		/// that reference is what Java receives as the return value.
		/// </summary>
		static IntPtr n_RoundToNearest_Lcom_calrario_materialdatetimepicker_time_Timepoint_Lcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_Lcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_ (IntPtr jnienv, IntPtr native__this, IntPtr native_time, IntPtr native_type, IntPtr native_resolution) => JNIEnv.ToLocalJniHandle (Self (jnienv, native__this).RoundToNearest (global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Time.Timepoint> (native_time, JniHandleOwnership.DoNotTransfer), global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Time.Timepoint.TYPE> (native_type, JniHandleOwnership.DoNotTransfer), global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Time.Timepoint.TYPE> (native_resolution, JniHandleOwnership.DoNotTransfer)));
		/// <summary>
		/// Three reference arguments map to the three object slots, and each may be null; the
		/// result comes back as a Timepoint wrapper.
		/// </summary>
		public unsafe global::Calrario.MaterialDateTimePicker.Time.Timepoint RoundToNearest (global::Calrario.MaterialDateTimePicker.Time.Timepoint time, global::Calrario.MaterialDateTimePicker.Time.Timepoint.TYPE type, global::Calrario.MaterialDateTimePicker.Time.Timepoint.TYPE resolution)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue ((time == null) ? IntPtr.Zero : ((global::Java.Lang.Object) time).Handle);
			__args [1] = new JniArgumentValue ((type == null) ? IntPtr.Zero : ((global::Java.Lang.Object) type).Handle);
			__args [2] = new JniArgumentValue ((resolution == null) ? IntPtr.Zero : ((global::Java.Lang.Object) resolution).Handle);
			// The returned local reference is handed to the wrapper with TransferLocalRef, so no
			// reference is left behind.
			return global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Time.Timepoint> (_members.InstanceMethods.InvokeAbstractObjectMethod ("roundToNearest.(Lcom/calrario/materialdatetimepicker/time/Timepoint;Lcom/calrario/materialdatetimepicker/time/Timepoint$TYPE;Lcom/calrario/materialdatetimepicker/time/Timepoint$TYPE;)Lcom/calrario/materialdatetimepicker/time/Timepoint;", this, __args).Handle, JniHandleOwnership.TransferLocalRef)!;
		}
	}
}
