/*
 * Exposes two Java classes from the net.openid.appauth.browser package to .NET through JNI: a
 * version value that can be built from a long array, parsed from a string and compared, and a
 * matcher that tests a BrowserDescriptor. Each wrapper finds its Java class through class_ref and
 * caches method IDs in static fields on first use, then forwards calls through JNIEnv. The public
 * constructors create the Java object only when no handle exists yet. Java calls back into .NET
 * through static n_ methods, whose delegates are built once by the handler getters named in the
 * Register attributes, so managed overrides of CompareTo and Matches are reached from Java.
 */
using System;
using Android.Runtime;

namespace OpenId.AppAuth.Browser
{
	// Metadata.xml XPath class reference: path="/api/package[@name='net.openid.appauth.browser']/class[@name='DelimitedVersion']"
	[global::Android.Runtime.Register ("net/openid/appauth/browser/DelimitedVersion", DoNotGenerateAcw=true)]
	public class DelimitedVersion : global::Java.Lang.Object, global::Java.Lang.IComparable {
		/// <summary>
		/// Passed by ref to JNIEnv.FindClass in class_ref, so the class lookup result can be kept
		/// between calls.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("net/openid/appauth/browser/DelimitedVersion", ref java_class_handle);
			}
		}

		/// <summary>
		/// CompareTo compares ThresholdType with GetType() to choose a virtual or a nonvirtual Java
		/// call, and uses ThresholdClass for the nonvirtual one.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (DelimitedVersion); }
		}

		/// <summary>
		/// Wraps an existing Java reference; transfer says whether this wrapper takes ownership of
		/// that reference.
		/// </summary>
		protected DelimitedVersion (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor_arrayJ;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='net.openid.appauth.browser']/class[@name='DelimitedVersion']/constructor[@name='DelimitedVersion' and count(parameter)=1 and parameter[1][@type='long[]']]"
		[Register (".ctor", "([J)V", "")]
		public unsafe DelimitedVersion (long[] numericParts)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java object exists, so creating a second one
			// is skipped.
			if (Handle != IntPtr.Zero)
				return;

			// The managed array is copied into a new Java long[] local reference, which the
			// finally block later releases.
			IntPtr native_numericParts = JNIEnv.NewArray (numericParts);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_numericParts);
				// For a managed subclass, the instance is created from the runtime type with the
				// signature alone, so the Java object belongs to that subclass rather than to
				// plain DelimitedVersion.
				if (GetType () != typeof (DelimitedVersion)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "([J)V", __args),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "([J)V", __args);
					return;
				}

				// The constructor method ID is looked up on first use and reused by later
				// constructions.
				if (id_ctor_arrayJ == IntPtr.Zero)
					id_ctor_arrayJ = JNIEnv.GetMethodID (class_ref, "<init>", "([J)V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_arrayJ, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_arrayJ, __args);
			} finally {
				if (numericParts != null) {
					// Copies the Java array's contents back into numericParts before the local
					// reference is deleted, so changes made on the Java side show up in the
					// managed array.
					JNIEnv.CopyArray (native_numericParts, numericParts);
					JNIEnv.DeleteLocalRef (native_numericParts);
					// Keeps numericParts reachable until the copy back has finished.
					GC.KeepAlive (numericParts);
				}
			}
		}

		static Delegate cb_compareTo_Lnet_openid_appauth_browser_DelimitedVersion_;
		#pragma warning disable 0169
		static Delegate GetCompareTo_Lnet_openid_appauth_browser_DelimitedVersion_Handler ()
		{
			// The delegate is created on first request and the same instance is returned
			// afterwards.
			if (cb_compareTo_Lnet_openid_appauth_browser_DelimitedVersion_ == null)
				cb_compareTo_Lnet_openid_appauth_browser_DelimitedVersion_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int>) n_CompareTo_Lnet_openid_appauth_browser_DelimitedVersion_);
			return cb_compareTo_Lnet_openid_appauth_browser_DelimitedVersion_;
		}

		/// <summary>
		/// Entry point for Java callers: both handles are wrapped without taking ownership, and the
		/// call goes through the virtual CompareTo so a managed override runs.
		/// </summary>
		static int n_CompareTo_Lnet_openid_appauth_browser_DelimitedVersion_ (IntPtr jnienv, IntPtr native__this, IntPtr native_other)
		{
			global::OpenId.AppAuth.Browser.DelimitedVersion __this = global::Java.Lang.Object.GetObject<global::OpenId.AppAuth.Browser.DelimitedVersion> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::OpenId.AppAuth.Browser.DelimitedVersion other = global::Java.Lang.Object.GetObject<global::OpenId.AppAuth.Browser.DelimitedVersion> (native_other, JniHandleOwnership.DoNotTransfer);
			int __ret = __this.CompareTo (other);
			return __ret;
		}
		#pragma warning restore 0169

		static IntPtr id_compareTo_Lnet_openid_appauth_browser_DelimitedVersion_;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.openid.appauth.browser']/class[@name='DelimitedVersion']/method[@name='compareTo' and count(parameter)=1 and parameter[1][@type='net.openid.appauth.browser.DelimitedVersion']]"
		[Register ("compareTo", "(Lnet/openid/appauth/browser/DelimitedVersion;)I", "GetCompareTo_Lnet_openid_appauth_browser_DelimitedVersion_Handler")]
		public virtual unsafe int CompareTo (global::Java.Lang.Object other)
		{
			// The returned int is passed through unchanged and follows the Comparable sign rule,
			// where negative means this version sorts first.
			if (id_compareTo_Lnet_openid_appauth_browser_DelimitedVersion_ == IntPtr.Zero)
				id_compareTo_Lnet_openid_appauth_browser_DelimitedVersion_ = JNIEnv.GetMethodID (class_ref, "compareTo", "(Lnet/openid/appauth/browser/DelimitedVersion;)I");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (other);

			// The exact type makes a normal virtual call. A subclass calls the Java implementation
			// nonvirtually, so an override that calls base does not dispatch back to itself; the
			// method ID is looked up on every call in that branch.
			var __rm = (GetType () == ThresholdType)
				? JNIEnv.CallIntMethod  (Handle, id_compareTo_Lnet_openid_appauth_browser_DelimitedVersion_, __args)
				: JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "compareTo", "(Lnet/openid/appauth/browser/DelimitedVersion;)I"), __args);
			int __ret = __rm;
			// Keeps other reachable until the Java call has returned.
			GC.KeepAlive (other);
			return __ret;
		}

		static IntPtr id_parse_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.openid.appauth.browser']/class[@name='DelimitedVersion']/method[@name='parse' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("parse", "(Ljava/lang/String;)Lnet/openid/appauth/browser/DelimitedVersion;", "")]
		public static unsafe global::OpenId.AppAuth.Browser.DelimitedVersion Parse (string versionString)
		{
			// Static method ID, cached after the first lookup.
			if (id_parse_Ljava_lang_String_ == IntPtr.Zero)
				id_parse_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "parse", "(Ljava/lang/String;)Lnet/openid/appauth/browser/DelimitedVersion;");
			// The managed string becomes a Java string local reference, which the finally block
			// deletes whether or not the call throws.
			IntPtr native_versionString = JNIEnv.NewString (versionString);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_versionString);
				// TransferLocalRef hands the returned local reference to the wrapper, which then
				// owns it.
				global::OpenId.AppAuth.Browser.DelimitedVersion __ret = global::Java.Lang.Object.GetObject<global::OpenId.AppAuth.Browser.DelimitedVersion> (JNIEnv.CallStaticObjectMethod  (class_ref, id_parse_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __ret;
			} finally {
				JNIEnv.DeleteLocalRef (native_versionString);
			}
		}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='net.openid.appauth.browser']/class[@name='ExactBrowserMatcher']"
	[global::Android.Runtime.Register ("net/openid/appauth/browser/ExactBrowserMatcher", DoNotGenerateAcw=true)]
	public class ExactBrowserMatcher : global::Java.Lang.Object, global::OpenId.AppAuth.Browser.IBrowserMatcher {
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("net/openid/appauth/browser/ExactBrowserMatcher", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ExactBrowserMatcher); }
		}

		protected ExactBrowserMatcher (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor_Lnet_openid_appauth_browser_BrowserDescriptor_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='net.openid.appauth.browser']/class[@name='ExactBrowserMatcher']/constructor[@name='ExactBrowserMatcher' and count(parameter)=1 and parameter[1][@type='net.openid.appauth.browser.BrowserDescriptor']]"
		[Register (".ctor", "(Lnet/openid/appauth/browser/BrowserDescriptor;)V", "")]
		public unsafe ExactBrowserMatcher (global::OpenId.AppAuth.Browser.BrowserDescriptor browser)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The handle check and the two creation paths follow the same rules as the
			// DelimitedVersion constructor.
			if (Handle != IntPtr.Zero)
				return;

			JValue* __args = stackalloc JValue [1];
			// browser is passed as a Java object reference directly, so nothing is copied back
			// afterwards.
			__args [0] = new JValue (browser);
			if (GetType () != typeof (ExactBrowserMatcher)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Lnet/openid/appauth/browser/BrowserDescriptor;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Lnet/openid/appauth/browser/BrowserDescriptor;)V", __args);
				return;
			}

			if (id_ctor_Lnet_openid_appauth_browser_BrowserDescriptor_ == IntPtr.Zero)
				id_ctor_Lnet_openid_appauth_browser_BrowserDescriptor_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lnet/openid/appauth/browser/BrowserDescriptor;)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lnet_openid_appauth_browser_BrowserDescriptor_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lnet_openid_appauth_browser_BrowserDescriptor_, __args);
			// Keeps browser reachable until the Java constructor has finished with it.
			GC.KeepAlive (browser);
		}

		static Delegate cb_matches_Lnet_openid_appauth_browser_BrowserDescriptor_;
		#pragma warning disable 0169
		static Delegate GetMatches_Lnet_openid_appauth_browser_BrowserDescriptor_Handler ()
		{
			// The delegate is built once and reused for every Java call to matches.
			if (cb_matches_Lnet_openid_appauth_browser_BrowserDescriptor_ == null)
				cb_matches_Lnet_openid_appauth_browser_BrowserDescriptor_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_Matches_Lnet_openid_appauth_browser_BrowserDescriptor_);
			return cb_matches_Lnet_openid_appauth_browser_BrowserDescriptor_;
		}

		/// <summary>
		/// Wraps the Java receiver and argument without taking ownership, then runs the virtual
		/// Matches so a managed override decides the result.
		/// </summary>
		static bool n_Matches_Lnet_openid_appauth_browser_BrowserDescriptor_ (IntPtr jnienv, IntPtr native__this, IntPtr native_descriptor)
		{
			global::OpenId.AppAuth.Browser.ExactBrowserMatcher __this = global::Java.Lang.Object.GetObject<global::OpenId.AppAuth.Browser.ExactBrowserMatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::OpenId.AppAuth.Browser.BrowserDescriptor descriptor = global::Java.Lang.Object.GetObject<global::OpenId.AppAuth.Browser.BrowserDescriptor> (native_descriptor, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.Matches (descriptor);
			return __ret;
		}
		#pragma warning restore 0169

		static IntPtr id_matches_Lnet_openid_appauth_browser_BrowserDescriptor_;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.openid.appauth.browser']/class[@name='ExactBrowserMatcher']/method[@name='matches' and count(parameter)=1 and parameter[1][@type='net.openid.appauth.browser.BrowserDescriptor']]"
		[Register ("matches", "(Lnet/openid/appauth/browser/BrowserDescriptor;)Z", "GetMatches_Lnet_openid_appauth_browser_BrowserDescriptor_Handler")]
		public virtual unsafe bool Matches (global::OpenId.AppAuth.Browser.BrowserDescriptor descriptor)
		{
			// Method ID resolved on first call and cached afterwards.
			if (id_matches_Lnet_openid_appauth_browser_BrowserDescriptor_ == IntPtr.Zero)
				id_matches_Lnet_openid_appauth_browser_BrowserDescriptor_ = JNIEnv.GetMethodID (class_ref, "matches", "(Lnet/openid/appauth/browser/BrowserDescriptor;)Z");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (descriptor);

			// Same dispatch rule as CompareTo: virtual for the exact type, nonvirtual into the
			// Java implementation for subclasses.
			var __rm = (GetType () == ThresholdType)
				? JNIEnv.CallBooleanMethod  (Handle, id_matches_Lnet_openid_appauth_browser_BrowserDescriptor_, __args)
				: JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "matches", "(Lnet/openid/appauth/browser/BrowserDescriptor;)Z"), __args);
			bool __ret = __rm;
			// Keeps descriptor reachable until the Java call has returned.
			GC.KeepAlive (descriptor);
			return __ret;
		}
	}
}
