/*
 * Binds a Java interface that limits which dates a picker offers. It reports the start and end
 * dates and the year range, tests a year, month and day with IsOutOfRange, and moves a Calendar
 * into range through SetToNearestDate, which returns a Calendar. Because it extends IParcelable,
 * an implementation can also be written into and restored from an Android Parcel.
 */
using System;
using Android.Runtime;
using Android.OS;

namespace Calrario.MaterialDateTimePicker.Date {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DateRangeLimiter']"
	[Register ("com/calrario/materialdatetimepicker/date/DateRangeLimiter", "", "Calrario.MaterialDateTimePicker.Date.IDateRangeLimiterInvoker")]
	public interface IDateRangeLimiter : IParcelable, IJavaObject, IDisposable {

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DateRangeLimiter']/property[@name='endDate']"
		global::Java.Util.Calendar EndDate {
			// The "()Ljava/util/Calendar;" signature returns a Java Calendar object, so the
			// binding hands back a Java.Util.Calendar peer.
			[Register ("getEndDate", "()Ljava/util/Calendar;", "GetGetEndDateHandler:Calrario.MaterialDateTimePicker.Date.IDateRangeLimiterInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DateRangeLimiter']/property[@name='maxYear']"
		int MaxYear {
			// "()I" returns a Java int; the connector points at a handler on
			// IDateRangeLimiterInvoker, not at the controller's invoker, even though the Java name
			// matches.
			[Register ("getMaxYear", "()I", "GetGetMaxYearHandler:Calrario.MaterialDateTimePicker.Date.IDateRangeLimiterInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DateRangeLimiter']/property[@name='minYear']"
		int MinYear {
			// Paired with MaxYear; as an interface member it imposes no ordering between the two
			// values.
			[Register ("getMinYear", "()I", "GetGetMinYearHandler:Calrario.MaterialDateTimePicker.Date.IDateRangeLimiterInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DateRangeLimiter']/property[@name='startDate']"
		global::Java.Util.Calendar StartDate {
			// Only a getter is registered, so a managed implementation must supply the value, but
			// nothing here lets a caller set it.
			[Register ("getStartDate", "()Ljava/util/Calendar;", "GetGetStartDateHandler:Calrario.MaterialDateTimePicker.Date.IDateRangeLimiterInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DateRangeLimiter']/method[@name='isOutOfRange' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("isOutOfRange", "(III)Z", "GetIsOutOfRange_IIIHandler:Calrario.MaterialDateTimePicker.Date.IDateRangeLimiterInvoker, MaterialDateTimePicker")]
		bool IsOutOfRange (int year, int month, int day);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DateRangeLimiter']/method[@name='setToNearestDate' and count(parameter)=1 and parameter[1][@type='java.util.Calendar']]"
		[Register ("setToNearestDate", "(Ljava/util/Calendar;)Ljava/util/Calendar;", "GetSetToNearestDate_Ljava_util_Calendar_Handler:Calrario.MaterialDateTimePicker.Date.IDateRangeLimiterInvoker, MaterialDateTimePicker")]
		global::Java.Util.Calendar SetToNearestDate (global::Java.Util.Calendar day);

	}
}
