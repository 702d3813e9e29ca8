/*
 * Wraps a Java SVG object so C# code can read its bounds, limits and picture and create a picture
 * drawable, each by calling the matching Java method through JNI on the wrapped handle. Every
 * member follows one pattern: a static method ID is resolved on first use and cached, then the
 * call is made virtually when the runtime type is exactly SVG, or non-virtually against
 * ThresholdClass when a C# subclass is in use. Returned Java references are turned into managed
 * wrappers that take over the local reference. The static n_ methods and their Get...Handler
 * factories run the other way, letting Java calls reach a C# member that may be overridden.
 */
using System;
using Android.Runtime;

namespace Com.Sollaza.Svgandroid {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVG']"
	[global::Android.Runtime.Register ("com/sollaza/svgandroid/SVG", DoNotGenerateAcw=true)]
	public partial class SVG : global::Java.Lang.Object {

		/// <summary>
		/// class_ref hands this field to FindClass by reference, so the class is looked up once and
		/// the stored reference is reused on later reads.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/sollaza/svgandroid/SVG", ref java_class_handle);
			}
		}

		/// <summary>
		/// When the runtime type is a C# subclass of SVG, calls below go non-virtually to this
		/// class so that base.Bounds and the like reach the Java SVG implementation instead of
		/// being dispatched back to the subclass's own override.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (SVG); }
		}

		/// <summary>
		/// Wraps an existing Java reference; transfer tells whether the wrapper takes ownership of
		/// it. SVGParser's factory methods produce instances this way, through GetObject.
		/// </summary>
		protected SVG (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVG']/method[@name='getBounds' and count(parameter)=0]"
		public virtual unsafe global::Android.Graphics.RectF Bounds {
			[Register ("getBounds", "()Landroid/graphics/RectF;", "GetGetBoundsHandler")]
			get {
				// Zero means the ID has not been resolved yet; after the first lookup the cached
				// ID serves every later virtual call.
				if (id_getBounds == IntPtr.Zero)
					id_getBounds = JNIEnv.GetMethodID (class_ref, "getBounds", "()Landroid/graphics/RectF;");
				try {
					// Exact type: an ordinary virtual call. Otherwise, e.g. a subclass overriding
					// Bounds and calling base.Bounds, a freshly looked-up ID from ThresholdClass
					// is used for a non-virtual call. TransferLocalRef gives the returned RectF
					// wrapper ownership of the local reference the call created.
					if (GetType () == ThresholdType)
						return global::Java.Lang.Object.GetObject<global::Android.Graphics.RectF> (JNIEnv.CallObjectMethod (Handle, id_getBounds), JniHandleOwnership.TransferLocalRef);
					else
						return global::Java.Lang.Object.GetObject<global::Android.Graphics.RectF> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getBounds", "()Landroid/graphics/RectF;")), JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Kept in a static field so the delegate is built once and stays reachable while Java may
		/// still call through it.
		/// </summary>
		static Delegate cb_getBounds;
#pragma warning disable 0169
		static Delegate GetGetBoundsHandler ()
		{
			if (cb_getBounds == null)
				cb_getBounds = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetBounds);
			return cb_getBounds;
		}

		/// <summary>
		/// Called from Java: finds the existing managed wrapper without taking ownership of
		/// native__this, reads the virtual Bounds, which may be a subclass override, and returns a
		/// new local reference to the result.
		/// </summary>
		static IntPtr n_GetBounds (IntPtr jnienv, IntPtr native__this)
		{
			SVG __this = global::Java.Lang.Object.GetObject<SVG> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Bounds);
		}
#pragma warning restore 0169

		static IntPtr id_getBounds;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVG']/method[@name='getLimits' and count(parameter)=0]"
		public virtual unsafe global::Android.Graphics.RectF Limits {
			[Register ("getLimits", "()Landroid/graphics/RectF;", "GetGetLimitsHandler")]
			get {
				// Same resolve-once and type-based dispatch steps as Bounds, here for getLimits.
				if (id_getLimits == IntPtr.Zero)
					id_getLimits = JNIEnv.GetMethodID (class_ref, "getLimits", "()Landroid/graphics/RectF;");
				try {
					if (GetType () == ThresholdType)
						return global::Java.Lang.Object.GetObject<global::Android.Graphics.RectF> (JNIEnv.CallObjectMethod (Handle, id_getLimits), JniHandleOwnership.TransferLocalRef);
					else
						return global::Java.Lang.Object.GetObject<global::Android.Graphics.RectF> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getLimits", "()Landroid/graphics/RectF;")), JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate cb_getLimits;
#pragma warning disable 0169
		static Delegate GetGetLimitsHandler ()
		{
			if (cb_getLimits == null)
				cb_getLimits = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetLimits);
			return cb_getLimits;
		}

		static IntPtr n_GetLimits (IntPtr jnienv, IntPtr native__this)
		{
			SVG __this = global::Java.Lang.Object.GetObject<SVG> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Limits);
		}
#pragma warning restore 0169

		static IntPtr id_getLimits;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVG']/method[@name='getPicture' and count(parameter)=0]"
		public virtual unsafe global::Android.Graphics.Picture Picture {
			[Register ("getPicture", "()Landroid/graphics/Picture;", "GetGetPictureHandler")]
			get {
				// Same steps again for getPicture; the result is wrapped as an Android Picture.
				if (id_getPicture == IntPtr.Zero)
					id_getPicture = JNIEnv.GetMethodID (class_ref, "getPicture", "()Landroid/graphics/Picture;");
				try {
					if (GetType () == ThresholdType)
						return global::Java.Lang.Object.GetObject<global::Android.Graphics.Picture> (JNIEnv.CallObjectMethod (Handle, id_getPicture), JniHandleOwnership.TransferLocalRef);
					else
						return global::Java.Lang.Object.GetObject<global::Android.Graphics.Picture> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getPicture", "()Landroid/graphics/Picture;")), JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate cb_getPicture;
#pragma warning disable 0169
		static Delegate GetGetPictureHandler ()
		{
			if (cb_getPicture == null)
				cb_getPicture = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetPicture);
			return cb_getPicture;
		}

		static IntPtr n_GetPicture (IntPtr jnienv, IntPtr native__this)
		{
			SVG __this = global::Java.Lang.Object.GetObject<SVG> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Picture);
		}
#pragma warning restore 0169

		static IntPtr id_getPicture;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVG']/method[@name='createPictureDrawable' and count(parameter)=0]"
		[Register ("createPictureDrawable", "()Landroid/graphics/drawable/PictureDrawable;", "GetCreatePictureDrawableHandler")]
		public virtual unsafe global::Android.Graphics.Drawables.PictureDrawable CreatePictureDrawable ()
		{
			// A method rather than a property, but the ID caching and type-based dispatch match
			// the getters above.
			if (id_createPictureDrawable == IntPtr.Zero)
				id_createPictureDrawable = JNIEnv.GetMethodID (class_ref, "createPictureDrawable", "()Landroid/graphics/drawable/PictureDrawable;");
			try {
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Android.Graphics.Drawables.PictureDrawable> (JNIEnv.CallObjectMethod (Handle, id_createPictureDrawable), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Android.Graphics.Drawables.PictureDrawable> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "createPictureDrawable", "()Landroid/graphics/drawable/PictureDrawable;")), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate cb_createPictureDrawable;
#pragma warning disable 0169
		static Delegate GetCreatePictureDrawableHandler ()
		{
			if (cb_createPictureDrawable == null)
				cb_createPictureDrawable = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_CreatePictureDrawable);
			return cb_createPictureDrawable;
		}

		/// <summary>
		/// Java-side entry for CreatePictureDrawable; it routes to the C# method, which may be
		/// overridden, and hands Java a new local reference to the drawable.
		/// </summary>
		static IntPtr n_CreatePictureDrawable (IntPtr jnienv, IntPtr native__this)
		{
			SVG __this = global::Java.Lang.Object.GetObject<SVG> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.CreatePictureDrawable ());
		}
#pragma warning restore 0169

		static IntPtr id_createPictureDrawable;
	}
}
