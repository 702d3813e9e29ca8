/*
 * Provides a concrete managed wrapper for the abstract Java MonthView class, used when a Java
 * MonthView object reaches managed code and no more specific managed type is registered for it.
 * Its only override, DrawMonthDay, packs its ten arguments into JNI values and invokes the Java
 * method, so the actual drawing runs in Java code.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Calrario.MaterialDateTimePicker.Date {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/class[@name='MonthView']"
	[global::Android.Runtime.RegisterAttribute ("com/calrario/materialdatetimepicker/date/MonthView", DoNotGenerateAcw=true)]
	internal class MonthViewInvoker : MonthView {

		/// <summary>
		/// The runtime calls this constructor to wrap an existing Java object; the transfer value
		/// decides how the handle reference is owned.
		/// </summary>
		public MonthViewInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		/// <summary>
		/// Returns the shared _members so member lookups resolve against the Java MonthView class.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports MonthViewInvoker as the peer type that the binding infrastructure compares with
		/// the runtime type.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Static, so the Java class lookup and the method IDs cached under each __id are shared by
		/// all instances.
		/// </summary>
		internal static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/date/MonthView", typeof (MonthViewInvoker));

		// Metadata.xml XPath method reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/class[@name='MonthView']/method[@name='drawMonthDay' and count(parameter)=10 and parameter[1][@type='android.graphics.Canvas'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int'] and parameter[5][@type='int'] and parameter[6][@type='int'] and parameter[7][@type='int'] and parameter[8][@type='int'] and parameter[9][@type='int'] and parameter[10][@type='int']]"
		[global::Android.Runtime.Register ("drawMonthDay", "(Landroid/graphics/Canvas;IIIIIIIII)V", "GetDrawMonthDay_Landroid_graphics_Canvas_IIIIIIIIIHandler")]
		public override unsafe void DrawMonthDay (global::Android.Graphics.Canvas canvas, int year, int month, int day, int x, int y, int startX, int stopX, int startY, int stopY)
		{
			// This key is the method name plus its JNI signature, and it must match the Register
			// attribute exactly.
			const string __id = "drawMonthDay.(Landroid/graphics/Canvas;IIIIIIIII)V";
			try {
				// There are ten slots, one per parameter; their order must follow the JNI
				// signature, with the Canvas first and then nine ints.
				JniArgumentValue* __args = stackalloc JniArgumentValue [10];
				// A null canvas becomes IntPtr.Zero, which Java sees as null.
				__args [0] = new JniArgumentValue ((canvas == null) ? IntPtr.Zero : ((global::Java.Lang.Object) canvas).Handle);
				__args [1] = new JniArgumentValue (year);
				__args [2] = new JniArgumentValue (month);
				__args [3] = new JniArgumentValue (day);
				__args [4] = new JniArgumentValue (x);
				__args [5] = new JniArgumentValue (y);
				__args [6] = new JniArgumentValue (startX);
				__args [7] = new JniArgumentValue (stopX);
				__args [8] = new JniArgumentValue (startY);
				__args [9] = new JniArgumentValue (stopY);
				// This call dispatches virtually, so the Java subclass's drawMonthDay
				// implementation runs.
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
			}
		}

	}
}
