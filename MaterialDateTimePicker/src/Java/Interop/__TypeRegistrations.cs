/*
 * Maps Java class names in three com/calrario/materialdatetimepicker packages to managed types for
 * the Android runtime's type manager. RegisterPackages hands the type manager the package names,
 * each paired with a lookup delegate. When the runtime needs a managed type for a Java class in
 * one of those packages, it calls that package's delegate. The delegate builds its package's
 * mapping table on first use and then resolves the class through the shared Lookup helper.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Interop {

	/// <summary>
	/// Holds only static state and methods; nothing here creates an instance.
	/// </summary>
	internal class __TypeRegistrations {

		/// <summary>
		/// Each table stays null until its package's lookup first runs, then holds entries of the
		/// form "javaName:managedName".
		/// </summary>
		static string[] package_com_calrario_materialdatetimepicker_mappings;
		static string[] package_com_calrario_materialdatetimepicker_date_mappings;
		static string[] package_com_calrario_materialdatetimepicker_time_mappings;

		/// <summary>
		/// Package names and lookup delegates are matched by position, so both arrays must list the
		/// packages in the same order, or a package would be resolved against another package's
		/// table.
		/// </summary>
		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (
					new[] {
						"com/calrario/materialdatetimepicker", "com/calrario/materialdatetimepicker/date", "com/calrario/materialdatetimepicker/time"
					},
					new Converter<string, Type>[] {
						lookup_com_calrario_materialdatetimepicker_package, lookup_com_calrario_materialdatetimepicker_date_package, lookup_com_calrario_materialdatetimepicker_time_package
					}
			);
		}

		/// <summary>
		/// Converts a Java class name in slash form, such as
		/// "com/calrario/materialdatetimepicker/Utils", to a managed Type by finding its entry in
		/// the given table.
		/// </summary>
		static Type? Lookup (string[] mappings, string javaType)
		{
			string? assemblyQualifiedName = TypeManager.LookupTypeMapping (mappings, javaType);
			// A class with no entry in the table yields null rather than an exception.
			if (assemblyQualifiedName == null)
				return null;
			// Type.GetType returns null when the managed name cannot be resolved to a loaded type,
			// so a listed entry can still produce null.
			return Type.GetType (assemblyQualifiedName);
		}

		/// <summary>
		/// Builds the root package's table on first call and reuses it on later calls, so the
		/// strings are allocated only once per package.
		/// </summary>
		static Type? lookup_com_calrario_materialdatetimepicker_package (string klass)
		{
			// Java nested classes are written with '$' on the left of each entry and '/' on the
			// right, for example "DatePickerDialog$Version" maps to "DatePickerDialog/Version".
			if (package_com_calrario_materialdatetimepicker_mappings == null)
				package_com_calrario_materialdatetimepicker_mappings = new[] {
					"com/calrario/materialdatetimepicker/AccessibleLinearLayout:Calrario.MaterialDateTimePicker.AccessibleLinearLayout",
					"com/calrario/materialdatetimepicker/AccessibleTextView:Calrario.MaterialDateTimePicker.AccessibleTextView",
					"com/calrario/materialdatetimepicker/BuildConfig:Calrario.MaterialDateTimePicker.BuildConfig",
					"com/calrario/materialdatetimepicker/GravitySnapHelper:Calrario.MaterialDateTimePicker.GravitySnapHelper",
					"com/calrario/materialdatetimepicker/HapticFeedbackController:Calrario.MaterialDateTimePicker.HapticFeedbackController",
					"com/calrario/materialdatetimepicker/TypefaceHelper:Calrario.MaterialDateTimePicker.TypefaceHelper",
					"com/calrario/materialdatetimepicker/Utils:Calrario.MaterialDateTimePicker.Utils",
					"com/calrario/materialdatetimepicker/VerticalTextView:Calrario.MaterialDateTimePicker.VerticalTextView"
				};
			return Lookup (package_com_calrario_materialdatetimepicker_mappings, klass);
		}

		/// <summary>
		/// Follows the same lazy pattern as the root package lookup, for the date-picker package's
		/// classes.
		/// </summary>
		static Type? lookup_com_calrario_materialdatetimepicker_date_package (string klass)
		{
			if (package_com_calrario_materialdatetimepicker_date_mappings == null)
				package_com_calrario_materialdatetimepicker_date_mappings = new[] {
					"com/calrario/materialdatetimepicker/date/AccessibleDateAnimator:Calrario.MaterialDateTimePicker.Date.AccessibleDateAnimator",
					"com/calrario/materialdatetimepicker/date/DatePickerDialog:Calrario.MaterialDateTimePicker.Date.DatePickerDialog",
					"com/calrario/materialdatetimepicker/date/DatePickerDialog$ScrollOrientation:Calrario.MaterialDateTimePicker.Date.DatePickerDialog/ScrollOrientation",
					"com/calrario/materialdatetimepicker/date/DatePickerDialog$Version:Calrario.MaterialDateTimePicker.Date.DatePickerDialog/Version",
					"com/calrario/materialdatetimepicker/date/DayPickerGroup:Calrario.MaterialDateTimePicker.Date.DayPickerGroup",
					"com/calrario/materialdatetimepicker/date/DayPickerView:Calrario.MaterialDateTimePicker.Date.DayPickerView",
					"com/calrario/materialdatetimepicker/date/MonthAdapter:Calrario.MaterialDateTimePicker.Date.MonthAdapter",
					"com/calrario/materialdatetimepicker/date/MonthAdapter$CalendarDay:Calrario.MaterialDateTimePicker.Date.MonthAdapter/CalendarDay",
					"com/calrario/materialdatetimepicker/date/MonthAdapter$MonthViewHolder:Calrario.MaterialDateTimePicker.Date.MonthAdapter/MonthViewHolder",
					"com/calrario/materialdatetimepicker/date/MonthView:Calrario.MaterialDateTimePicker.Date.MonthView",
					"com/calrario/materialdatetimepicker/date/SimpleDayPickerView:Calrario.MaterialDateTimePicker.Date.SimpleDayPickerView",
					"com/calrario/materialdatetimepicker/date/SimpleMonthAdapter:Calrario.MaterialDateTimePicker.Date.SimpleMonthAdapter",
					"com/calrario/materialdatetimepicker/date/SimpleMonthView:Calrario.MaterialDateTimePicker.Date.SimpleMonthView",
					"com/calrario/materialdatetimepicker/date/TextViewWithCircularIndicator:Calrario.MaterialDateTimePicker.Date.TextViewWithCircularIndicator",
					"com/calrario/materialdatetimepicker/date/YearPickerView:Calrario.MaterialDateTimePicker.Date.YearPickerView"
				};
			return Lookup (package_com_calrario_materialdatetimepicker_date_mappings, klass);
		}

		/// <summary>
		/// Follows the same lazy pattern for the time-picker package; the right-hand side of an
		/// entry need not match the Java simple name, since TimePickerDialog$Version maps to
		/// TimePickerDialog/AppVersion.
		/// </summary>
		static Type? lookup_com_calrario_materialdatetimepicker_time_package (string klass)
		{
			if (package_com_calrario_materialdatetimepicker_time_mappings == null)
				package_com_calrario_materialdatetimepicker_time_mappings = new[] {
					"com/calrario/materialdatetimepicker/time/AmPmCirclesView:Calrario.MaterialDateTimePicker.Time.AmPmCirclesView",
					"com/calrario/materialdatetimepicker/time/CircleView:Calrario.MaterialDateTimePicker.Time.CircleView",
					"com/calrario/materialdatetimepicker/time/RadialPickerLayout:Calrario.MaterialDateTimePicker.Time.RadialPickerLayout",
					"com/calrario/materialdatetimepicker/time/RadialSelectorView:Calrario.MaterialDateTimePicker.Time.RadialSelectorView",
					"com/calrario/materialdatetimepicker/time/RadialTextsView:Calrario.MaterialDateTimePicker.Time.RadialTextsView",
					"com/calrario/materialdatetimepicker/time/TimePickerDialog:Calrario.MaterialDateTimePicker.Time.TimePickerDialog",
					"com/calrario/materialdatetimepicker/time/TimePickerDialog$Version:Calrario.MaterialDateTimePicker.Time.TimePickerDialog/AppVersion",
					"com/calrario/materialdatetimepicker/time/Timepoint:Calrario.MaterialDateTimePicker.Time.Timepoint",
					"com/calrario/materialdatetimepicker/time/Timepoint$TYPE:Calrario.MaterialDateTimePicker.Time.Timepoint/TYPE"
				};
			// A class in this package that is not listed, such as one added on the Java side only,
			// resolves to null.
			return Lookup (package_com_calrario_materialdatetimepicker_time_mappings, klass);
		}
	}
}
