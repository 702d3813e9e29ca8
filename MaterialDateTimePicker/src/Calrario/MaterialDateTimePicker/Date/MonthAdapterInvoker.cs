/*
 * Wraps a Java MonthAdapter whose concrete class has no managed binding. The runtime builds the
 * wrapper from a raw JNI handle, and each of its two overrides forwards the call over JNI to the
 * Java object's own implementation. Both calls put their arguments in stack-allocated JNI slots
 * and dispatch by the method signature through the shared member table.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Calrario.MaterialDateTimePicker.Date {

	[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/date/MonthAdapter", DoNotGenerateAcw=true)]
	internal class MonthAdapterInvoker : MonthAdapter {
		public MonthAdapterInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer) {}

		/// <summary>
		/// Method lookups are keyed by the Java class name and cached in this one static table,
		/// which all instances share.
		/// </summary>
		internal static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/date/MonthAdapter", typeof (MonthAdapterInvoker));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		[global::Android.Runtime.Register ("createMonthView", "(Landroid/content/Context;)Lcom/calrario/materialdatetimepicker/date/MonthView;", "GetCreateMonthView_Landroid_content_Context_Handler")]
		public override unsafe global::Calrario.MaterialDateTimePicker.Date.MonthView CreateMonthView (global::Android.Content.Context? context)
		{
			const string __id = "createMonthView.(Landroid/content/Context;)Lcom/calrario/materialdatetimepicker/date/MonthView;";
			var __args = stackalloc JniArgumentValue [1];
			// A null context is sent to Java as a null reference, using a zero handle.
			__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
			// TransferLocalRef gives ownership of the returned local reference to the managed
			// wrapper, so the reference is not leaked.
			return global::Java.Lang.Object.GetObject<global::Calrario.MaterialDateTimePicker.Date.MonthView> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
		}

		[global::Android.Runtime.Register ("onBindViewHolder", "(Landroidx/recyclerview/widget/RecyclerView$ViewHolder;I)V", "GetOnBindViewHolder_Landroid_support_v7_widget_RecyclerView_ViewHolder_IHandler")]
		public override unsafe void OnBindViewHolder (global::AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder? holder, int position)
		{
			const string __id = "onBindViewHolder.(Landroidx/recyclerview/widget/RecyclerView$ViewHolder;I)V";
			var __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue ((holder == null) ? IntPtr.Zero : ((global::Java.Lang.Object) holder).Handle);
			__args [1] = new JniArgumentValue (position);
			// Dispatch resolves against the Java object's runtime class, so the Java override
			// runs.
			_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
		}
	}
}
