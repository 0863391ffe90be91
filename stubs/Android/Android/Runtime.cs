// Stand-in for Android.Runtime and Java.Interop (the Xamarin JNI bridge): no JVM here, so handles stay zero and JNI calls return defaults.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
		public string Name { get; }
		public string Signature { get; }
		public string Connector { get; }
		public bool DoNotGenerateAcw { get; set; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class GeneratedEnumAttribute : Attribute { }

	public struct JValue
	{
		public JValue(IntPtr value) { Value = value; }
		public JValue(int value) { Value = (IntPtr)value; }
		public JValue(IJavaObject value) { Value = value?.Handle ?? IntPtr.Zero; }
		public IntPtr Value { get; }
	}

	public static unsafe class JNIEnv
	{
		public static IntPtr FindClass(string name, ref IntPtr cache) => cache;
		public static IntPtr GetMethodID(IntPtr klass, string name, string signature) => IntPtr.Zero;
		public static IntPtr GetStaticMethodID(IntPtr klass, string name, string signature) => IntPtr.Zero;
		public static IntPtr NewString(string value) => IntPtr.Zero;
		public static IntPtr NewArray<T>(T[] values) => IntPtr.Zero;
		public static void CopyArray<T>(IntPtr source, T[] destination) { }
		public static void DeleteLocalRef(IntPtr handle) { }
		public static string GetString(IntPtr handle, JniHandleOwnership transfer) => null;
		public static IntPtr StartCreateInstance(IntPtr klass, IntPtr ctor, JValue* args) => IntPtr.Zero;
		public static IntPtr StartCreateInstance(Type type, string signature, JValue* args) => IntPtr.Zero;
		public static void FinishCreateInstance(IntPtr instance, IntPtr klass, IntPtr ctor, JValue* args) { }
		public static void FinishCreateInstance(IntPtr instance, string signature, JValue* args) { }
		public static IntPtr CallStaticObjectMethod(IntPtr klass, IntPtr method, JValue* args) => IntPtr.Zero;
		public static void CallStaticVoidMethod(IntPtr klass, IntPtr method, JValue* args) { }
		public static int CallIntMethod(IntPtr instance, IntPtr method, JValue* args) => 0;
		public static int CallNonvirtualIntMethod(IntPtr instance, IntPtr klass, IntPtr method, JValue* args) => 0;
		public static bool CallBooleanMethod(IntPtr instance, IntPtr method, JValue* args) => false;
		public static bool CallNonvirtualBooleanMethod(IntPtr instance, IntPtr klass, IntPtr method, JValue* args) => false;
	}

	public static class JNINativeWrapper
	{
		/// <summary>
		/// Returns the delegate unwrapped, whereas Xamarin wraps it so that exceptions thrown in
		/// managed code reach AndroidEnvironment.UnhandledExceptionRaiser.
		/// </summary>
		public static Delegate CreateDelegate(Delegate dlg) => dlg;
	}

	public class JavaList<T> : List<T>
	{
		/// <summary>
		/// Handles stay zero here, so this gives null, and a nonzero handle would only give an
		/// empty list, not the Java list's items.
		/// </summary>
		public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => handle == IntPtr.Zero ? null : new JavaList<T>();
	}

	public class JavaDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
		public static IDictionary<TKey, TValue> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => handle == IntPtr.Zero ? null : new JavaDictionary<TKey, TValue>();
		public static IntPtr ToLocalJniHandle(IDictionary<TKey, TValue> dictionary) => IntPtr.Zero;
	}

	public static class ResourceIdManager
	{
		public static void UpdateIdValues() { }
	}

	public static class Extensions
	{
		/// <summary>
		/// An instance that is not a TResult gives null in this stub, while Xamarin's JavaCast
		/// throws InvalidCastException.
		/// </summary>
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => instance as TResult;
	}

	public static class AndroidEnvironment
	{
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

		internal static bool Raise(Exception e)
		{
			var args = new RaiseThrowableEventArgs(e);
			UnhandledExceptionRaiser?.Invoke(null, args);
			return args.Handled;
		}
	}

	public class RaiseThrowableEventArgs : EventArgs
	{
		public RaiseThrowableEventArgs(Exception e) { Exception = e; }
		public Exception Exception { get; }
		public bool Handled { get; set; }
	}
}

namespace Java.Interop
{
	public static class TypeManager
	{
		private static readonly List<(string[] packages, Converter<string, Type>[] lookups)> Registered = new List<(string[], Converter<string, Type>[])>();

		public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
		{
			Registered.Add((packages, lookups));
		}

		public static string LookupTypeMapping(string[] mappings, string javaType)
		{
			foreach (var m in mappings)
			{
				var i = m.IndexOf(':');
				if (i > 0 && m.Substring(0, i) == javaType)
					return m.Substring(i + 1).Replace('/', '+');
			}
			return null;
		}
	}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
	public sealed class ExportAttribute : Attribute
	{
		public ExportAttribute(string name) { Name = name; }
		public string Name { get; }
	}
}
