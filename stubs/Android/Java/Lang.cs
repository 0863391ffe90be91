// Stand-in for the Java.Lang binding namespace (java.lang peers): plain managed objects, no JVM behind them.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject, IDisposable
	{
		public Object() { }

		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; private set; }

		protected virtual IntPtr ThresholdClass => IntPtr.Zero;

		protected virtual Type ThresholdType => GetType();

		public Class Class => Class.FromType(GetType());

		protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
		{
			Handle = value;
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing) { }

		/// <summary>
		/// Both overloads always return null here, whereas the Android binding returns the managed
		/// peer for a non-zero handle.
		/// </summary>
		public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject => null;

		public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject => null;

		public static implicit operator Object(string value) => value == null ? null : new String(value);

		public static implicit operator Object(int value) => new Integer(value);

		public static implicit operator Object(bool value) => new Boolean(value);

		public static explicit operator int(Object value) => value is Integer i ? i.Value : value is Long l ? (int)l.Value : throw new InvalidCastException();
	}

	public interface ICharSequence : IJavaObject, IEnumerable<char>
	{
		int Length();
		char CharAt(int index);
		ICharSequence SubSequenceFormatted(int start, int end);
	}

	public sealed class String : Object, ICharSequence, IComparable
	{
		private readonly string _value;

		public String(string value)
		{
			_value = value ?? "";
		}

		public int Length() => _value.Length;
		public char CharAt(int index) => _value[index];
		public ICharSequence SubSequenceFormatted(int start, int end) => new String(_value.Substring(start, end - start));
		public int CompareTo(Object other) => string.CompareOrdinal(_value, other?.ToString());
		public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
		public override string ToString() => _value;
		public override bool Equals(object obj) => obj is String s && s._value == _value;
		public override int GetHashCode() => _value.GetHashCode();
	}

	public interface IComparable : IJavaObject
	{
		int CompareTo(Object other);
	}

	public interface IRunnable : IJavaObject
	{
		void Run();
	}

	public class Runnable : Object, IRunnable
	{
		private readonly Action _action;

		public Runnable(Action action)
		{
			_action = action;
		}

		public virtual void Run() => _action?.Invoke();
	}

	public sealed class Integer : Object
	{
		public Integer(int value) { Value = value; }
		public int Value { get; }
		public static explicit operator int(Integer value) => value.Value;
		public override string ToString() => Value.ToString();
		public override bool Equals(object obj) => obj is Integer i && i.Value == Value;
		public override int GetHashCode() => Value;
	}

	public sealed class Long : Object
	{
		public Long(long value) { Value = value; }
		public long Value { get; }
		public override string ToString() => Value.ToString();
		public override bool Equals(object obj) => obj is Long l && l.Value == Value;
		public override int GetHashCode() => Value.GetHashCode();
	}

	public sealed class Boolean : Object
	{
		public Boolean(bool value) { Value = value; }
		public bool Value { get; }
		public static implicit operator Boolean(bool value) => new Boolean(value);
		public static Class Type => Class.FromType(typeof(bool));
		public override string ToString() => Value ? "true" : "false";
		public override bool Equals(object obj) => obj is Boolean b && b.Value == Value;
		public override int GetHashCode() => Value.GetHashCode();
	}

	public sealed class Class : Object
	{
		private static readonly Dictionary<Type, Class> Classes = new Dictionary<Type, Class>();

		private Class(Type type)
		{
			ManagedType = type;
		}

		public Type ManagedType { get; }
		public string Name => ManagedType.FullName;

		public static Class FromType(Type type)
		{
			lock (Classes)
			{
				if (!Classes.TryGetValue(type, out var c))
					Classes[type] = c = new Class(type);
				return c;
			}
		}

		/// <summary>A field by its Java name ("mPopup" is the managed member Popup).</summary>
		public Reflect.Field GetDeclaredField(string name)
		{
			var member = Reflect.Member.Find(ManagedType, name, m => m is System.Reflection.FieldInfo || m is System.Reflection.PropertyInfo);
			return member == null ? throw new NoSuchFieldException(name) : new Reflect.Field(member);
		}

		public Reflect.Method GetDeclaredMethod(string name, params Class[] parameterTypes)
		{
			// Methods match on parameter count only, and the parameter types are never compared,
			// unlike Java.
			var member = Reflect.Member.Find(ManagedType, name, m => m is System.Reflection.MethodInfo mi && mi.GetParameters().Length == parameterTypes.Length);
			return member == null ? throw new NoSuchMethodException(name) : new Reflect.Method((System.Reflection.MethodInfo)member);
		}

		public override string ToString() => "class " + Name;
	}

	public class ClassLoader : Object
	{
	}

	public class Throwable : System.Exception, IJavaObject
	{
		public Throwable(string message) : base(message) { }
		public IntPtr Handle => IntPtr.Zero;
		public void Dispose() { }
	}

	public class Exception : Throwable
	{
		public Exception(string message) : base(message) { }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException(string message) : base(message) { }
	}

	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException(string message) : base(message) { }
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException(string message) : base(message) { }
	}

	public static class Math
	{
		public static long Abs(long a) => System.Math.Abs(a);
		public static float Abs(float a) => System.Math.Abs(a);
	}

	public static class Character
	{
		public const int Surrogate = 19;
		public const int OtherSymbol = 28;

		public static bool IsLowerCase(char c) => char.IsLower(c);

		public static int GetType(char c)
		{
			if (char.IsSurrogate(c))
				return Surrogate;
			// Any character that is neither a surrogate nor an other symbol gives 0, which Java
			// uses for UNASSIGNED; Java returns each character's full category.
			return char.GetUnicodeCategory(c) == System.Globalization.UnicodeCategory.OtherSymbol ? OtherSymbol : 0;
		}
	}
}

namespace Java.Lang
{
	public class NoSuchFieldException : Exception
	{
		public NoSuchFieldException(string message) : base(message) { }
	}

	public class NoSuchMethodException : Exception
	{
		public NoSuchMethodException(string message) : base(message) { }
	}
}

namespace Java.Lang.Reflect
{
	using System.Linq;
	using System.Reflection;

	internal static class Member
	{
		public static MemberInfo Find(System.Type type, string javaName, System.Func<MemberInfo, bool> kind)
		{
			var name = javaName.Length > 1 && javaName[0] == 'm' && char.IsUpper(javaName[1]) ? javaName.Substring(1) : javaName;
			// Unlike Java, the search also walks base classes and ignores case, whereas Java's
			// getDeclared lookups see only this class's own members with the exact name.
			for (var t = type; t != null; t = t.BaseType)
			{
				var m = t.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => kind(x) && string.Equals(x.Name, name, System.StringComparison.OrdinalIgnoreCase));
				if (m != null)
					return m;
			}
			return null;
		}

		public static object Managed(Object o)
		{
			switch (o)
			{
				case Boolean b: return b.Value;
				case Integer i: return i.Value;
				case Long l: return l.Value;
				case String s: return s.ToString();
				default: return o;
			}
		}
	}

	public sealed class Field : Object
	{
		private readonly MemberInfo _member;

		internal Field(MemberInfo member) { _member = member; }

		/// <summary>
		/// Accessible is never checked here, whereas Java's Field.get throws IllegalAccessException
		/// for an inaccessible private field unless it has been set.
		/// </summary>
		public bool Accessible { get; set; }

		public Object Get(Object obj)
		{
			var v = _member is FieldInfo f ? f.GetValue(obj) : ((PropertyInfo)_member).GetValue(obj);
			// A value that is not a Java.Lang.Object, such as a plain int or string, comes back
			// null, whereas Java boxes primitives.
			return v as Object;
		}
	}

	public sealed class Method : Object
	{
		private readonly MethodInfo _method;

		internal Method(MethodInfo method) { _method = method; }

		public Object Invoke(Object obj, params Object[] args) => _method.Invoke(obj, args.Select(Member.Managed).ToArray()) as Object;
	}
}
