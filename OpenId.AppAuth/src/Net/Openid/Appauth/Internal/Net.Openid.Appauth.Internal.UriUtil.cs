/*
 * Exposes the static methods of a Java URI helper class to managed code through JNI. Each wrapper
 * resolves its Java method ID on first use and caches it in a static field. It then turns the
 * managed arguments into JNI values and calls the static method on the class handle from
 * class_ref. Any returned reference becomes a managed object that takes ownership of it. Local
 * references made for arguments are deleted in finally blocks, and GC.KeepAlive holds the managed
 * argument objects until the native call has returned.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Net.Openid.Appauth.Internal {

	/// <summary>
	/// The Register attribute binds this type to the named Java class, and DoNotGenerateAcw=true
	/// tells the build not to generate a Java wrapper class for it.
	/// </summary>
	[global::Android.Runtime.Register ("net/openid/appauth/internal/UriUtil", DoNotGenerateAcw=true)]
	public sealed class UriUtil : Java.Lang.Object {
		/// <summary>
		/// Cached Java class handle; it stays IntPtr.Zero until class_ref is first read.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// FindClass writes the resolved handle back through ref, so later reads reuse the
				// cached class instead of looking it up again.
				return JNIEnv.FindClass ("net/openid/appauth/internal/UriUtil", ref java_class_handle);
			}
		}

		/// <summary>
		/// These two overrides tell the Java.Lang.Object base class which Java class and managed
		/// type this binding stands for.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (UriUtil); }
		}

		/// <summary>
		/// The runtime uses this constructor to wrap an existing Java reference, and transfer says
		/// how ownership of that handle passes to the new wrapper.
		/// </summary>
		internal UriUtil (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		/// <summary>
		/// Cached JNI method ID, IntPtr.Zero until the first call; every method below follows the
		/// same cache-on-first-use pattern.
		/// </summary>
		static IntPtr id_appendQueryParameterIfNotNull_Landroid_net_Uri_Builder_Ljava_lang_String_Ljava_lang_Object_;
		[Register ("appendQueryParameterIfNotNull", "(Landroid/net/Uri$Builder;Ljava/lang/String;Ljava/lang/Object;)V", "")]
		public static unsafe void AppendQueryParameterIfNotNull (global::Android.Net.Uri.Builder uriBuilder, string paramName, Java.Lang.Object value)
		{
			// The signature string must match the one in the Register attribute exactly, or
			// GetStaticMethodID will fail to find the method.
			if (id_appendQueryParameterIfNotNull_Landroid_net_Uri_Builder_Ljava_lang_String_Ljava_lang_Object_ == IntPtr.Zero)
				id_appendQueryParameterIfNotNull_Landroid_net_Uri_Builder_Ljava_lang_String_Ljava_lang_Object_ = JNIEnv.GetStaticMethodID (class_ref, "appendQueryParameterIfNotNull", "(Landroid/net/Uri$Builder;Ljava/lang/String;Ljava/lang/Object;)V");
			// The managed string becomes a new Java string local reference, which the finally
			// block must delete so local references don't pile up across calls.
			IntPtr native_paramName = JNIEnv.NewString (paramName);
			try {
				// The argument slots live on the stack, and their order must match the parameter
				// order of the JNI signature.
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue (uriBuilder);
				__args [1] = new JValue (native_paramName);
				__args [2] = new JValue (value);
				JNIEnv.CallStaticVoidMethod  (class_ref, id_appendQueryParameterIfNotNull_Landroid_net_Uri_Builder_Ljava_lang_String_Ljava_lang_Object_, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_paramName);
				// Keeps the managed objects reachable until the native call returns, so their Java
				// handles stay valid while Java is using them.
				GC.KeepAlive (uriBuilder);
				GC.KeepAlive (value);
			}
		}
		static IntPtr id_formUrlDecode_Ljava_lang_String_;
		[Register ("formUrlDecode", "(Ljava/lang/String;)Ljava/util/List;", "")]
		public static unsafe global::System.Collections.Generic.IList<global::Android.Support.V4.Util.Pair> FormUrlDecode (string encoded)
		{
			if (id_formUrlDecode_Ljava_lang_String_ == IntPtr.Zero)
				id_formUrlDecode_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "formUrlDecode", "(Ljava/lang/String;)Ljava/util/List;");
			IntPtr native_encoded = JNIEnv.NewString (encoded);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_encoded);
				// TransferLocalRef gives the returned local reference to the list wrapper, so this
				// method doesn't delete it.
				global::System.Collections.Generic.IList<global::Android.Support.V4.Util.Pair> __ret = global::Android.Runtime.JavaList<global::Android.Support.V4.Util.Pair>.FromJniHandle (JNIEnv.CallStaticObjectMethod  (class_ref, id_formUrlDecode_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __ret;
			} finally {
				// Only the argument string is released here; the returned list keeps its own
				// reference.
				JNIEnv.DeleteLocalRef (native_encoded);
			}
		}
		static IntPtr id_formUrlDecodeUnique_Ljava_lang_String_;
		[Register ("formUrlDecodeUnique", "(Ljava/lang/String;)Ljava/util/Map;", "")]
		public static unsafe global::System.Collections.Generic.IDictionary<string, string> FormUrlDecodeUnique (string encoded)
		{
			if (id_formUrlDecodeUnique_Ljava_lang_String_ == IntPtr.Zero)
				id_formUrlDecodeUnique_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "formUrlDecodeUnique", "(Ljava/lang/String;)Ljava/util/Map;");
			IntPtr native_encoded = JNIEnv.NewString (encoded);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_encoded);
				// The returned Java map is wrapped as a string dictionary, and the wrapper takes
				// ownership of its local reference.
				global::System.Collections.Generic.IDictionary<string, string> __ret = global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (JNIEnv.CallStaticObjectMethod  (class_ref, id_formUrlDecodeUnique_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __ret;
			} finally {
				JNIEnv.DeleteLocalRef (native_encoded);
			}
		}
		static IntPtr id_formUrlEncode_Ljava_util_Map_;
		[Register ("formUrlEncode", "(Ljava/util/Map;)Ljava/lang/String;", "")]
		public static unsafe string FormUrlEncode (global::System.Collections.Generic.IDictionary<string, string> parameters)
		{
			if (id_formUrlEncode_Ljava_util_Map_ == IntPtr.Zero)
				id_formUrlEncode_Ljava_util_Map_ = JNIEnv.GetStaticMethodID (class_ref, "formUrlEncode", "(Ljava/util/Map;)Ljava/lang/String;");
			// Builds a Java map local reference from the managed dictionary, which the finally
			// block deletes after the call.
			IntPtr native_parameters = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (parameters);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_parameters);
				// GetString converts the returned Java string to a managed string and, because of
				// TransferLocalRef, frees the returned reference.
				string __ret = JNIEnv.GetString (JNIEnv.CallStaticObjectMethod  (class_ref, id_formUrlEncode_Ljava_util_Map_, __args), JniHandleOwnership.TransferLocalRef);
				return __ret;
			} finally {
				JNIEnv.DeleteLocalRef (native_parameters);
				GC.KeepAlive (parameters);
			}
		}
		static IntPtr id_getLongQueryParameter_Landroid_net_Uri_Ljava_lang_String_;
		[Register ("getLongQueryParameter", "(Landroid/net/Uri;Ljava/lang/String;)Ljava/lang/Long;", "")]
		public static unsafe global::Java.Lang.Long GetLongQueryParameter (global::Android.Net.Uri uri, string param)
		{
			if (id_getLongQueryParameter_Landroid_net_Uri_Ljava_lang_String_ == IntPtr.Zero)
				id_getLongQueryParameter_Landroid_net_Uri_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "getLongQueryParameter", "(Landroid/net/Uri;Ljava/lang/String;)Ljava/lang/Long;");
			IntPtr native_param = JNIEnv.NewString (param);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (uri);
				__args [1] = new JValue (native_param);
				// The returned java.lang.Long stays a Java boxed object and isn't turned into a
				// managed long.
				global::Java.Lang.Long __ret = global::Java.Lang.Object.GetObject<global::Java.Lang.Long> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getLongQueryParameter_Landroid_net_Uri_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __ret;
			} finally {
				JNIEnv.DeleteLocalRef (native_param);
				GC.KeepAlive (uri);
			}
		}
		static IntPtr id_parseUriIfAvailable_Ljava_lang_String_;
		[Register ("parseUriIfAvailable", "(Ljava/lang/String;)Landroid/net/Uri;", "")]
		public static unsafe global::Android.Net.Uri ParseUriIfAvailable (string uri)
		{
			if (id_parseUriIfAvailable_Ljava_lang_String_ == IntPtr.Zero)
				id_parseUriIfAvailable_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "parseUriIfAvailable", "(Ljava/lang/String;)Landroid/net/Uri;");
			IntPtr native_uri = JNIEnv.NewString (uri);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_uri);
				// The Java Uri result is wrapped as a managed Android.Net.Uri that owns the
				// returned local reference.
				global::Android.Net.Uri __ret = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (JNIEnv.CallStaticObjectMethod  (class_ref, id_parseUriIfAvailable_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __ret;
			} finally {
				JNIEnv.DeleteLocalRef (native_uri);
			}
		}
		static IntPtr id_toCustomTabUriBundle_arrayLandroid_net_Uri_I;
		[Register ("toCustomTabUriBundle", "([Landroid/net/Uri;I)Ljava/util/List;", "")]
		public static unsafe global::System.Collections.Generic.IList<global::Android.OS.Bundle> ToCustomTabUriBundle (global::Android.Net.Uri[] uris, int startIndex)
		{
			if (id_toCustomTabUriBundle_arrayLandroid_net_Uri_I == IntPtr.Zero)
				id_toCustomTabUriBundle_arrayLandroid_net_Uri_I = JNIEnv.GetStaticMethodID (class_ref, "toCustomTabUriBundle", "([Landroid/net/Uri;I)Ljava/util/List;");
			// Creates a Java array holding the elements of uris, which is passed to Java in place
			// of the managed array.
			IntPtr native_uris = JNIEnv.NewArray (uris);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_uris);
				// startIndex goes through unchanged as a Java int.
				__args [1] = new JValue (startIndex);
				global::System.Collections.Generic.IList<global::Android.OS.Bundle> __ret = global::Android.Runtime.JavaList<global::Android.OS.Bundle>.FromJniHandle (JNIEnv.CallStaticObjectMethod  (class_ref, id_toCustomTabUriBundle_arrayLandroid_net_Uri_I, __args), JniHandleOwnership.TransferLocalRef);
				return __ret;
			} finally {
				// Copies the Java array's elements back into uris, so any change Java made to the
				// array shows up in the caller's array. Both the copy-back and the delete are
				// skipped when uris is null.
				if (uris != null) {
					JNIEnv.CopyArray (native_uris, uris);
					JNIEnv.DeleteLocalRef (native_uris);
				}
				GC.KeepAlive (uris);
			}
		}
	}
}
