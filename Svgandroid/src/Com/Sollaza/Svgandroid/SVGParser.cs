/*
 * Loads SVG objects through the Java SVGParser class: each static overload turns its arguments
 * into JNI values, calls the matching static Java method and wraps the returned object as an SVG,
 * or as an Android Path in ParsePath. Sources are an asset path, a stream, a resource ID or a
 * string, each in a plain form and a form that adds searchColor and replaceColor. Method IDs are
 * resolved on first use and cached in one static field per overload. Any Java string or stream
 * reference made for an argument is deleted in a finally block after the call, and the public
 * constructor creates a new Java SVGParser instance.
 */
using System;
using Android.Runtime;

namespace Com.Sollaza.Svgandroid {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVGParser']"
	[global::Android.Runtime.Register ("com/sollaza/svgandroid/SVGParser", DoNotGenerateAcw=true)]
	public partial class SVGParser : global::Java.Lang.Object {

		/// <summary>
		/// Separate from SVG's field: each wrapper caches the Java class it binds, here SVGParser,
		/// for class_ref to return.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/sollaza/svgandroid/SVGParser", ref java_class_handle);
			}
		}

		/// <summary>
		/// Dispatch boundary for the base class; the static methods below use class_ref directly
		/// and do not consult it.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (SVGParser); }
		}

		/// <summary>
		/// Wraps an existing Java SVGParser reference under the given ownership, as when GetObject
		/// builds a wrapper for an object Java already has.
		/// </summary>
		protected SVGParser (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		/// <summary>
		/// Java no-argument constructor ID, resolved on the first direct SVGParser construction and
		/// reused afterwards.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVGParser']/constructor[@name='SVGParser' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public SVGParser () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java object is already bound to this wrapper, so the
			// constructor returns rather than creating a second one.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// For a C# subclass the Java object must be of that subclass's registered Java
				// type, so creation goes by GetType() and the "()V" signature rather than the
				// cached SVGParser constructor ID, and then returns early.
				if (GetType () != typeof (SVGParser)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				// Exact type: use SVGParser's own constructor. Creation is split into a start and
				// a finish step with SetHandle between them, so this wrapper already holds the new
				// handle when the finishing call runs.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		/// <summary>
		/// Each overload has its own ID field, since Java tells overloads apart by signature; the
		/// field name spells out the parameter types.
		/// </summary>
		static IntPtr id_getSVGFromAsset_Landroid_content_res_AssetManager_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVGParser']/method[@name='getSVGFromAsset' and count(parameter)=2 and parameter[1][@type='android.content.res.AssetManager'] and parameter[2][@type='java.lang.String']]"
		[Register ("getSVGFromAsset", "(Landroid/content/res/AssetManager;Ljava/lang/String;)Lcom/sollaza/svgandroid/SVG;", "")]
		public unsafe static global::Com.Sollaza.Svgandroid.SVG GetSVGFromAsset (global::Android.Content.Res.AssetManager assets, string path)
		{
			if (id_getSVGFromAsset_Landroid_content_res_AssetManager_Ljava_lang_String_ == IntPtr.Zero)
				id_getSVGFromAsset_Landroid_content_res_AssetManager_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "getSVGFromAsset", "(Landroid/content/res/AssetManager;Ljava/lang/String;)Lcom/sollaza/svgandroid/SVG;");
			// The Java copy of path is a local reference owned here, so finally deletes it whether
			// the call returns or throws; the assets wrapper is passed as is and needs no cleanup.
			IntPtr native_path = JNIEnv.NewString (path);
			try {
				// Argument slots live on the stack for this call only and must follow the
				// signature order: AssetManager first, then the path string.
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (assets);
				__args [1] = new JValue (native_path);
				// TransferLocalRef hands the local reference returned by Java to the new SVG
				// wrapper, which then owns it.
				return global::Java.Lang.Object.GetObject<global::Com.Sollaza.Svgandroid.SVG> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getSVGFromAsset_Landroid_content_res_AssetManager_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_path);
			}
		}

		static IntPtr id_getSVGFromAsset_Landroid_content_res_AssetManager_Ljava_lang_String_II;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVGParser']/method[@name='getSVGFromAsset' and count(parameter)=4 and parameter[1][@type='android.content.res.AssetManager'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='int'] and parameter[4][@type='int']]"
		[Register ("getSVGFromAsset", "(Landroid/content/res/AssetManager;Ljava/lang/String;II)Lcom/sollaza/svgandroid/SVG;", "")]
		public unsafe static global::Com.Sollaza.Svgandroid.SVG GetSVGFromAsset (global::Android.Content.Res.AssetManager assets, string path, int searchColor, int replaceColor)
		{
			// The two ints are passed through unchanged as the colour to search for and its
			// replacement.
			if (id_getSVGFromAsset_Landroid_content_res_AssetManager_Ljava_lang_String_II == IntPtr.Zero)
				id_getSVGFromAsset_Landroid_content_res_AssetManager_Ljava_lang_String_II = JNIEnv.GetStaticMethodID (class_ref, "getSVGFromAsset", "(Landroid/content/res/AssetManager;Ljava/lang/String;II)Lcom/sollaza/svgandroid/SVG;");
			IntPtr native_path = JNIEnv.NewString (path);
			try {
				// Slot order must match the signature: assets, path, then searchColor before
				// replaceColor.
				JValue* __args = stackalloc JValue [4];
				__args [0] = new JValue (assets);
				__args [1] = new JValue (native_path);
				__args [2] = new JValue (searchColor);
				__args [3] = new JValue (replaceColor);
				return global::Java.Lang.Object.GetObject<global::Com.Sollaza.Svgandroid.SVG> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getSVGFromAsset_Landroid_content_res_AssetManager_Ljava_lang_String_II, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_path);
			}
		}

		/// <summary>
		/// Stream overloads take a System.IO.Stream rather than a Java object, so a conversion step
		/// comes before the call.
		/// </summary>
		static IntPtr id_getSVGFromInputStream_Ljava_io_InputStream_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVGParser']/method[@name='getSVGFromInputStream' and count(parameter)=1 and parameter[1][@type='java.io.InputStream']]"
		[Register ("getSVGFromInputStream", "(Ljava/io/InputStream;)Lcom/sollaza/svgandroid/SVG;", "")]
		public unsafe static global::Com.Sollaza.Svgandroid.SVG GetSVGFromInputStream (global::System.IO.Stream stream)
		{
			if (id_getSVGFromInputStream_Ljava_io_InputStream_ == IntPtr.Zero)
				id_getSVGFromInputStream_Ljava_io_InputStream_ = JNIEnv.GetStaticMethodID (class_ref, "getSVGFromInputStream", "(Ljava/io/InputStream;)Lcom/sollaza/svgandroid/SVG;");
			// The .NET stream is adapted into a local reference to a Java InputStream so the Java
			// method can read it; finally deletes that adapter reference.
			IntPtr native_stream = global::Android.Runtime.InputStreamAdapter.ToLocalJniHandle (stream);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_stream);
				return global::Java.Lang.Object.GetObject<global::Com.Sollaza.Svgandroid.SVG> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getSVGFromInputStream_Ljava_io_InputStream_, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_stream);
			}
		}

		static IntPtr id_getSVGFromInputStream_Ljava_io_InputStream_II;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVGParser']/method[@name='getSVGFromInputStream' and count(parameter)=3 and parameter[1][@type='java.io.InputStream'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("getSVGFromInputStream", "(Ljava/io/InputStream;II)Lcom/sollaza/svgandroid/SVG;", "")]
		public unsafe static global::Com.Sollaza.Svgandroid.SVG GetSVGFromInputStream (global::System.IO.Stream stream, int searchColor, int replaceColor)
		{
			if (id_getSVGFromInputStream_Ljava_io_InputStream_II == IntPtr.Zero)
				id_getSVGFromInputStream_Ljava_io_InputStream_II = JNIEnv.GetStaticMethodID (class_ref, "getSVGFromInputStream", "(Ljava/io/InputStream;II)Lcom/sollaza/svgandroid/SVG;");
			IntPtr native_stream = global::Android.Runtime.InputStreamAdapter.ToLocalJniHandle (stream);
			try {
				// Same adapter step as the one-argument overload, with the two colours placed
				// after the stream.
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue (native_stream);
				__args [1] = new JValue (searchColor);
				__args [2] = new JValue (replaceColor);
				return global::Java.Lang.Object.GetObject<global::Com.Sollaza.Svgandroid.SVG> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getSVGFromInputStream_Ljava_io_InputStream_II, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_stream);
			}
		}

		static IntPtr id_getSVGFromResource_Landroid_content_res_Resources_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVGParser']/method[@name='getSVGFromResource' and count(parameter)=2 and parameter[1][@type='android.content.res.Resources'] and parameter[2][@type='int']]"
		[Register ("getSVGFromResource", "(Landroid/content/res/Resources;I)Lcom/sollaza/svgandroid/SVG;", "")]
		public unsafe static global::Com.Sollaza.Svgandroid.SVG GetSVGFromResource (global::Android.Content.Res.Resources resources, int resId)
		{
			// The resource ID and Resources wrapper go straight into JValues; no temporary Java
			// object is created, so the finally block has nothing to release.
			if (id_getSVGFromResource_Landroid_content_res_Resources_I == IntPtr.Zero)
				id_getSVGFromResource_Landroid_content_res_Resources_I = JNIEnv.GetStaticMethodID (class_ref, "getSVGFromResource", "(Landroid/content/res/Resources;I)Lcom/sollaza/svgandroid/SVG;");
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (resources);
				__args [1] = new JValue (resId);
				return global::Java.Lang.Object.GetObject<global::Com.Sollaza.Svgandroid.SVG> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getSVGFromResource_Landroid_content_res_Resources_I, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static IntPtr id_getSVGFromResource_Landroid_content_res_Resources_III;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVGParser']/method[@name='getSVGFromResource' and count(parameter)=4 and parameter[1][@type='android.content.res.Resources'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int']]"
		[Register ("getSVGFromResource", "(Landroid/content/res/Resources;III)Lcom/sollaza/svgandroid/SVG;", "")]
		public unsafe static global::Com.Sollaza.Svgandroid.SVG GetSVGFromResource (global::Android.Content.Res.Resources resources, int resId, int searchColor, int replaceColor)
		{
			if (id_getSVGFromResource_Landroid_content_res_Resources_III == IntPtr.Zero)
				id_getSVGFromResource_Landroid_content_res_Resources_III = JNIEnv.GetStaticMethodID (class_ref, "getSVGFromResource", "(Landroid/content/res/Resources;III)Lcom/sollaza/svgandroid/SVG;");
			try {
				// Four slots in signature order: resources, resId, searchColor, replaceColor; all
				// three ints travel as plain Java ints.
				JValue* __args = stackalloc JValue [4];
				__args [0] = new JValue (resources);
				__args [1] = new JValue (resId);
				__args [2] = new JValue (searchColor);
				__args [3] = new JValue (replaceColor);
				return global::Java.Lang.Object.GetObject<global::Com.Sollaza.Svgandroid.SVG> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getSVGFromResource_Landroid_content_res_Resources_III, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static IntPtr id_getSVGFromString_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVGParser']/method[@name='getSVGFromString' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getSVGFromString", "(Ljava/lang/String;)Lcom/sollaza/svgandroid/SVG;", "")]
		public unsafe static global::Com.Sollaza.Svgandroid.SVG GetSVGFromString (string svg)
		{
			if (id_getSVGFromString_Ljava_lang_String_ == IntPtr.Zero)
				id_getSVGFromString_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "getSVGFromString", "(Ljava/lang/String;)Lcom/sollaza/svgandroid/SVG;");
			// Unlike the asset overloads, the string is the sole argument and no AssetManager is
			// involved; its Java copy is deleted in finally.
			IntPtr native_svg = JNIEnv.NewString (svg);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_svg);
				return global::Java.Lang.Object.GetObject<global::Com.Sollaza.Svgandroid.SVG> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getSVGFromString_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_svg);
			}
		}

		static IntPtr id_getSVGFromString_Ljava_lang_String_II;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVGParser']/method[@name='getSVGFromString' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("getSVGFromString", "(Ljava/lang/String;II)Lcom/sollaza/svgandroid/SVG;", "")]
		public unsafe static global::Com.Sollaza.Svgandroid.SVG GetSVGFromString (string svg, int searchColor, int replaceColor)
		{
			if (id_getSVGFromString_Ljava_lang_String_II == IntPtr.Zero)
				id_getSVGFromString_Ljava_lang_String_II = JNIEnv.GetStaticMethodID (class_ref, "getSVGFromString", "(Ljava/lang/String;II)Lcom/sollaza/svgandroid/SVG;");
			// Same string handling as the one-argument form; the colours follow it in the argument
			// slots.
			IntPtr native_svg = JNIEnv.NewString (svg);
			try {
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue (native_svg);
				__args [1] = new JValue (searchColor);
				__args [2] = new JValue (replaceColor);
				return global::Java.Lang.Object.GetObject<global::Com.Sollaza.Svgandroid.SVG> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getSVGFromString_Ljava_lang_String_II, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_svg);
			}
		}

		static IntPtr id_parsePath_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.sollaza.svgandroid']/class[@name='SVGParser']/method[@name='parsePath' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("parsePath", "(Ljava/lang/String;)Landroid/graphics/Path;", "")]
		public unsafe static global::Android.Graphics.Path ParsePath (string data)
		{
			if (id_parsePath_Ljava_lang_String_ == IntPtr.Zero)
				id_parsePath_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "parsePath", "(Ljava/lang/String;)Landroid/graphics/Path;");
			IntPtr native_data = JNIEnv.NewString (data);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_data);
				// The result is wrapped as an Android Path, not an SVG, and the wrapper takes over
				// the returned local reference.
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Path> (JNIEnv.CallStaticObjectMethod  (class_ref, id_parsePath_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_data);
			}
		}
	}
}
