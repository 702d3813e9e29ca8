/*
 * Declares the managed view of a Java interface that date picker views query for display settings
 * and bounds: accent color, theme, locale, time zone, first weekday, year limits, start and end
 * dates and the selected day. The views also call back through it when a day or year is picked, to
 * register or unregister date-change listeners, and to request a vibration. Each member's Register
 * attribute pairs the Java method name with its JNI signature and names a connector handler on
 * IDatePickerControllerInvoker. That invoker wraps Java-side implementations when they reach
 * managed code, and the handlers route Java calls into managed implementations. The listener
 * methods take a managed type whose name differs from the Java OnDateChangedListener in their
 * signatures; the runtime matches on the signature string, so that string must stay unchanged.
 * Because the interface extends IJavaObject and IDisposable, every implementation is a Java peer
 * whose handle can be released.
 */
using System;
using Android.Runtime;

namespace Calrario.MaterialDateTimePicker.Date {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']"
	[Register ("com/calrario/materialdatetimepicker/date/DatePickerController", "", "Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker")]
	public interface IDatePickerController : IJavaObject, IDisposable {

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/property[@name='accentColor']"
		int AccentColor {
			// "()I" means the Java getter takes no arguments and returns a Java int, which
			// surfaces here as a C# int; only a getter is registered, so the interface gives
			// callers no way to change the color.
			[Register ("getAccentColor", "()I", "GetGetAccentColorHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/property[@name='endDate']"
		global::Java.Util.Calendar EndDate {
			// The signature returns a java.util.Calendar object, bound as Java.Util.Calendar, so
			// callers receive a Java peer rather than a .NET DateTime; only a getter exists, so
			// the end bound cannot be set through this interface.
			[Register ("getEndDate", "()Ljava/util/Calendar;", "GetGetEndDateHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/property[@name='firstDayOfWeek']"
		int FirstDayOfWeek {
			// Returns a plain int with no further conversion, so any meaning given to particular
			// weekday values comes from the Java implementation rather than from this binding.
			[Register ("getFirstDayOfWeek", "()I", "GetGetFirstDayOfWeekHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/property[@name='isThemeDark']"
		bool IsThemeDark {
			// The Java name keeps its "is" prefix instead of the "get" form used by the other
			// getters, and the "()Z" signature returns a Java boolean mapped to bool; the
			// connector is named after the "is" form.
			[Register ("isThemeDark", "()Z", "GetIsThemeDarkHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/property[@name='locale']"
		global::Java.Util.Locale Locale {
			// The returned java.util.Locale is exposed through its binding type Java.Util.Locale,
			// not System.Globalization.CultureInfo, so any conversion is left to the caller.
			[Register ("getLocale", "()Ljava/util/Locale;", "GetGetLocaleHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/property[@name='maxYear']"
		int MaxYear {
			// Returned as an int through "()I"; together with MinYear it gives the year bounds
			// that the Java side reports.
			[Register ("getMaxYear", "()I", "GetGetMaxYearHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/property[@name='minYear']"
		int MinYear {
			// Also "()I"; the binding performs no ordering check between MinYear and MaxYear, so
			// any constraint between them is left to the implementation.
			[Register ("getMinYear", "()I", "GetGetMinYearHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/property[@name='selectedDay']"
		global::Calrario.MaterialDateTimePicker.Date.MonthAdapter.CalendarDay SelectedDay {
			// In the signature the "$" in MonthAdapter$CalendarDay marks a Java nested class,
			// which the binding maps to the nested C# type MonthAdapter.CalendarDay.
			[Register ("getSelectedDay", "()Lcom/calrario/materialdatetimepicker/date/MonthAdapter$CalendarDay;", "GetGetSelectedDayHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/property[@name='startDate']"
		global::Java.Util.Calendar StartDate {
			// Like EndDate, this returns a Java.Util.Calendar peer through a getter-only
			// registration; it is the lower date bound that the Java side reports.
			[Register ("getStartDate", "()Ljava/util/Calendar;", "GetGetStartDateHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/property[@name='timeZone']"
		global::Java.Util.TimeZone TimeZone {
			// Returns a java.util.TimeZone peer. The members registered after it are plain methods
			// rather than properties, because they return nested Java types or take year, month
			// and day arguments.
			[Register ("getTimeZone", "()Ljava/util/TimeZone;", "GetGetTimeZoneHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/method[@name='getScrollOrientation' and count(parameter)=0]"
		[Register ("getScrollOrientation", "()Lcom/calrario/materialdatetimepicker/date/DatePickerDialog$ScrollOrientation;", "GetGetScrollOrientationHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")]
		global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.ScrollOrientation GetScrollOrientation ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/method[@name='getVersion' and count(parameter)=0]"
		[Register ("getVersion", "()Lcom/calrario/materialdatetimepicker/date/DatePickerDialog$Version;", "GetGetVersionHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")]
		global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.Version GetVersion ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/method[@name='isHighlighted' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("isHighlighted", "(III)Z", "GetIsHighlighted_IIIHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")]
		bool IsHighlighted (int year, int month, int day);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/method[@name='isOutOfRange' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("isOutOfRange", "(III)Z", "GetIsOutOfRange_IIIHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")]
		bool IsOutOfRange (int year, int month, int day);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/method[@name='onDayOfMonthSelected' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("onDayOfMonthSelected", "(III)V", "GetOnDayOfMonthSelected_IIIHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")]
		void OnDayOfMonthSelected (int year, int month, int day);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/method[@name='onYearSelected' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("onYearSelected", "(I)V", "GetOnYearSelected_IHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")]
		void OnYearSelected (int year);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/method[@name='registerOnDateChangedListener' and count(parameter)=1 and parameter[1][@type='com.calrario.materialdatetimepicker.date.DatePickerDialog.OnDateChangedListener']]"
		[Register ("registerOnDateChangedListener", "(Lcom/calrario/materialdatetimepicker/date/DatePickerDialog$OnDateChangedListener;)V", "GetRegisterOnDateChangedListener_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_OnDateChangedListener_Handler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")]
		void RegisterOnDateChangedListener (global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.IOnDateChangedListenerSupport listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/method[@name='tryVibrate' and count(parameter)=0]"
		[Register ("tryVibrate", "()V", "GetTryVibrateHandler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")]
		void TryVibrate ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/interface[@name='DatePickerController']/method[@name='unregisterOnDateChangedListener' and count(parameter)=1 and parameter[1][@type='com.calrario.materialdatetimepicker.date.DatePickerDialog.OnDateChangedListener']]"
		[Register ("unregisterOnDateChangedListener", "(Lcom/calrario/materialdatetimepicker/date/DatePickerDialog$OnDateChangedListener;)V", "GetUnregisterOnDateChangedListener_Lcom_calrario_materialdatetimepicker_date_DatePickerDialog_OnDateChangedListener_Handler:Calrario.MaterialDateTimePicker.Date.IDatePickerControllerInvoker, MaterialDateTimePicker")]
		void UnregisterOnDateChangedListener (global::Calrario.MaterialDateTimePicker.Date.DatePickerDialog.IOnDateChangedListenerSupport listener);

	}
}
