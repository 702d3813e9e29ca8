/*
 * Declares an abstract Java View for drawing a month. A managed subclass implements DrawMonthDay,
 * which receives a Canvas, a date as year, month and day, the coordinates x and y, and the bounds
 * startX to stopX and startY to stopY. The static JniPeerMembers and the handle constructor
 * connect each instance to its Java object.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Calrario.MaterialDateTimePicker.Date {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/class[@name='MonthView']"
	[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/date/MonthView", DoNotGenerateAcw=true)]
	public abstract partial class MonthView : global::Android.Views.View {

		static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/date/MonthView", typeof (MonthView));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java MonthView; transfer sets who owns the
		/// reference.
		/// </summary>
		protected MonthView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/class[@name='MonthView']/method[@name='drawMonthDay' and count(parameter)=10]"
		[Register ("drawMonthDay", "(Landroid/graphics/Canvas;IIIIIIIII)V", "GetDrawMonthDay_Landroid_graphics_Canvas_IIIIIIIIIHandler")]
		public abstract void DrawMonthDay (global::Android.Graphics.Canvas canvas, int year, int month, int day, int x, int y, int startX, int stopX, int startY, int stopY);
	}
}
