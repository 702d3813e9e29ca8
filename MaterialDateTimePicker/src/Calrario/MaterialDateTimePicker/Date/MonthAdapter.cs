/*
 * Exposes a Java month-list RecyclerView adapter and its CalendarDay value to C#, where every
 * member with a body forwards to the matching Java method through JNI. Each class holds one static
 * JniPeerMembers keyed by its Java class name, and all its instances share it for method lookup.
 * MonthAdapter is abstract: a managed subclass supplies CreateMonthView, while ItemCount and
 * OnCreateViewHolder run the Java implementation. The protected (IntPtr, JniHandleOwnership)
 * constructors let the runtime wrap a Java object that already exists.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Calrario.MaterialDateTimePicker.Date {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/class[@name='MonthAdapter']"
	[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/date/MonthAdapter", DoNotGenerateAcw=true)]
	public abstract partial class MonthAdapter : global::AndroidX.RecyclerView.Widget.RecyclerView.Adapter {

		// Metadata.xml XPath class reference: path="/api/package[@name='com.calrario.materialdatetimepicker.date']/class[@name='MonthAdapter.CalendarDay']"
		[global::Android.Runtime.Register ("com/calrario/materialdatetimepicker/date/MonthAdapter$CalendarDay", DoNotGenerateAcw=true)]
		public partial class CalendarDay : global::Java.Lang.Object {
			// The month counts from 0, as java.util.Calendar does.
			static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/date/MonthAdapter$CalendarDay", typeof (CalendarDay));

			/// <summary>
			/// Returns the CalendarDay table, so JNI lookups resolve against the nested Java class
			/// and not against MonthAdapter.
			/// </summary>
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// The binding runtime compares the instance's type with this to tell the exact bound
			/// type from a managed subclass.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// transfer says whether this wrapper takes over the given reference or leaves it with
			/// the caller.
			/// </summary>
			protected CalendarDay (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Nothing is cached: each read of Year, Month or Day is a separate JNI call on the
			/// Java object.
			/// </summary>
			public virtual unsafe int Year {
				[Register ("getYear", "()I", "")]
				get { return _members.InstanceMethods.InvokeVirtualInt32Method ("getYear.()I", this, null); }
			}

			public virtual unsafe int Month {
				[Register ("getMonth", "()I", "")]
				get { return _members.InstanceMethods.InvokeVirtualInt32Method ("getMonth.()I", this, null); }
			}

			public virtual unsafe int Day {
				[Register ("getDay", "()I", "")]
				get { return _members.InstanceMethods.InvokeVirtualInt32Method ("getDay.()I", this, null); }
			}
		}

		static readonly JniPeerMembers _members = new JniPeerMembers ("com/calrario/materialdatetimepicker/date/MonthAdapter", typeof (MonthAdapter));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected MonthAdapter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// The third Register argument names the connector the runtime uses to route Java's
		/// createMonthView calls to a managed override.
		/// </summary>
		[Register ("createMonthView", "(Landroid/content/Context;)Lcom/calrario/materialdatetimepicker/date/MonthView;", "GetCreateMonthView_Landroid_content_Context_Handler")]
		public abstract global::Calrario.MaterialDateTimePicker.Date.MonthView CreateMonthView (global::Android.Content.Context context);

		public override unsafe int ItemCount {
			[Register ("getItemCount", "()I", "")]
			get { return _members.InstanceMethods.InvokeVirtualInt32Method ("getItemCount.()I", this, null); }
		}

		[Register ("onCreateViewHolder", "(Landroid/view/ViewGroup;I)Lcom/calrario/materialdatetimepicker/date/MonthAdapter$MonthViewHolder;", "")]
		public override unsafe global::AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder (global::Android.Views.ViewGroup parent, int viewType)
		{
			const string __id = "onCreateViewHolder.(Landroid/view/ViewGroup;I)Lcom/calrario/materialdatetimepicker/date/MonthAdapter$MonthViewHolder;";
			// Two argument slots on the stack, in the order of the JNI signature: the parent
			// handle, then viewType.
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue ((parent == null) ? IntPtr.Zero : ((global::Java.Lang.Object) parent).Handle);
			__args [1] = new JniArgumentValue (viewType);
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
			// TransferLocalRef hands the local reference returned by JNI to the wrapper, so the
			// call leaves no local reference behind.
			return global::Java.Lang.Object.GetObject<global::AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
		}
	}
}
