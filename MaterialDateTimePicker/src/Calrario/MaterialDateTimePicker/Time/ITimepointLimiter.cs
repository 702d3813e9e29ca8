/*
 * Binds a Java interface that constrains which times a time picker allows. It reports whether the
 * whole AM or the whole PM half is disabled, tests a Timepoint with IsOutOfRange, and snaps a
 * Timepoint with RoundToNearest, which returns a new or adjusted Timepoint. Both of those methods
 * take values of the nested Timepoint.TYPE, written Timepoint$TYPE in their JNI signatures, and
 * the runtime binds them by those signature strings. Extending IParcelable lets an implementation
 * be written into and restored from an Android Parcel.
 */
using System;
using Android.Runtime;
using Android.OS;

namespace Calrario.MaterialDateTimePicker.Time {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.calrario.materialdatetimepicker.time']/interface[@name='TimepointLimiter']"
	[Register ("com/calrario/materialdatetimepicker/time/TimepointLimiter", "", "Calrario.MaterialDateTimePicker.Time.ITimepointLimiterInvoker")]
	public interface ITimepointLimiter : IParcelable, IJavaObject, IDisposable {

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.time']/interface[@name='TimepointLimiter']/property[@name='isAmDisabled']"
		bool IsAmDisabled {
			// Like IsThemeDark, the Java name keeps its "is" prefix; "()Z" returns a Java boolean,
			// and the connector names a handler on ITimepointLimiterInvoker.
			[Register ("isAmDisabled", "()Z", "GetIsAmDisabledHandler:Calrario.MaterialDateTimePicker.Time.ITimepointLimiterInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.time']/interface[@name='TimepointLimiter']/property[@name='isPmDisabled']"
		bool IsPmDisabled {
			// This is the PM counterpart of IsAmDisabled; the two are independent getters, and
			// nothing in the interface stops both from being true at the same time.
			[Register ("isPmDisabled", "()Z", "GetIsPmDisabledHandler:Calrario.MaterialDateTimePicker.Time.ITimepointLimiterInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.calrario.materialdatetimepicker.time']/interface[@name='TimepointLimiter']/method[@name='isOutOfRange' and count(parameter)=3 and parameter[1][@type='com.calrario.materialdatetimepicker.time.Timepoint'] and parameter[2][@type='int'] and parameter[3][@type='com.calrario.materialdatetimepicker.time.Timepoint.TYPE']]"
		[Register ("isOutOfRange", "(Lcom/calrario/materialdatetimepicker/time/Timepoint;ILcom/calrario/materialdatetimepicker/time/Timepoint$TYPE;)Z", "GetIsOutOfRange_Lcom_calrario_materialdatetimepicker_time_Timepoint_ILcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_Handler:Calrario.MaterialDateTimePicker.Time.ITimepointLimiterInvoker, MaterialDateTimePicker")]
		bool IsOutOfRange (global::Calrario.MaterialDateTimePicker.Time.Timepoint point, int index, global::Calrario.MaterialDateTimePicker.Time.Timepoint.TYPE resolution);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.calrario.materialdatetimepicker.time']/interface[@name='TimepointLimiter']/method[@name='roundToNearest' and count(parameter)=3 and parameter[1][@type='com.calrario.materialdatetimepicker.time.Timepoint'] and parameter[2][@type='com.calrario.materialdatetimepicker.time.Timepoint.TYPE'] and parameter[3][@type='com.calrario.materialdatetimepicker.time.Timepoint.TYPE']]"
		[Register ("roundToNearest", "(Lcom/calrario/materialdatetimepicker/time/Timepoint;Lcom/calrario/materialdatetimepicker/time/Timepoint$TYPE;Lcom/calrario/materialdatetimepicker/time/Timepoint$TYPE;)Lcom/calrario/materialdatetimepicker/time/Timepoint;", "GetRoundToNearest_Lcom_calrario_materialdatetimepicker_time_Timepoint_Lcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_Lcom_calrario_materialdatetimepicker_time_Timepoint_TYPE_Handler:Calrario.MaterialDateTimePicker.Time.ITimepointLimiterInvoker, MaterialDateTimePicker")]
		global::Calrario.MaterialDateTimePicker.Time.Timepoint RoundToNearest (global::Calrario.MaterialDateTimePicker.Time.Timepoint time, global::Calrario.MaterialDateTimePicker.Time.Timepoint.TYPE type, global::Calrario.MaterialDateTimePicker.Time.Timepoint.TYPE resolution);

	}
}
