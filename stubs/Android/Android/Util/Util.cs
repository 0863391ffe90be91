// Stand-in for Android.Util: attribute sets, display metrics, typed values, logging to the console.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Util
{
	public interface IAttributeSet : IJavaObject
	{
		int AttributeCount { get; }
		string GetAttributeName(int index);
		string GetAttributeValue(int index);
		string GetAttributeValue(string namespaceURI, string name);
		bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue);
		int GetAttributeIntValue(string namespaceURI, string attribute, int defaultValue);
		float GetAttributeFloatValue(string namespaceURI, string attribute, float defaultValue);
		int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue);
		int StyleAttribute { get; }
		string IdAttribute { get; }
		string ClassAttribute { get; }
		string PositionDescription { get; }
	}

	public enum DisplayMetricsDensity
	{
		Low = 120,
		Medium = 160,
		Tv = 213,
		High = 240,
		Xhigh = 320,
		Xxhigh = 480,
		Xxxhigh = 640,
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
		public float Density { get; set; } = 1;
		public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Medium;
		public float ScaledDensity { get; set; } = 1;
		public float Xdpi { get; set; } = 160;
		public float Ydpi { get; set; } = 160;

		public void SetTo(DisplayMetrics o)
		{
			WidthPixels = o.WidthPixels;
			HeightPixels = o.HeightPixels;
			Density = o.Density;
			DensityDpi = o.DensityDpi;
			ScaledDensity = o.ScaledDensity;
			Xdpi = o.Xdpi;
			Ydpi = o.Ydpi;
		}

	}

	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2,
		Pt = 3,
		In = 4,
		Mm = 5,
	}

	public class TypedValue : Java.Lang.Object
	{
		public DataType Type { get; set; }
		public int Data { get; set; }
		public int ResourceId { get; set; }
		public Java.Lang.ICharSequence String { get; set; }

		public float GetDimension(DisplayMetrics metrics) => Data;

		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit)
			{
				case ComplexUnitType.Dip: return value * metrics.Density;
				case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
				case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
				case ComplexUnitType.In: return value * metrics.Xdpi;
				case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
				default: return value;
			}
		}

	}

	public enum DataType
	{
		Null = 0,
		Reference = 1,
		String = 3,
		Float = 4,
		Dimension = 5,
		IntDec = 16,
		IntColorArgb8 = 28,
	}

	public class SparseBooleanArray : Java.Lang.Object
	{
		private readonly SortedDictionary<int, bool> _values = new SortedDictionary<int, bool>();
		public void Put(int key, bool value) => _values[key] = value;
		public bool Get(int key) => _values.TryGetValue(key, out var v) && v;
		public bool Get(int key, bool valueIfKeyNotFound) => _values.TryGetValue(key, out var v) ? v : valueIfKeyNotFound;
		public int Size() => _values.Count;
		public void Clear() => _values.Clear();
	}

	public static class Log
	{
		public static int Debug(string tag, string msg) => Write("D", tag, msg);
		public static int Info(string tag, string msg) => Write("I", tag, msg);
		public static int Warn(string tag, string msg) => Write("W", tag, msg);
		public static int Error(string tag, string msg) => Write("E", tag, msg);
		public static int Verbose(string tag, string msg) => Write("V", tag, msg);
		public static int Debug(string tag, string format, params object[] args) => Write("D", tag, string.Format(format, args));
		public static int Info(string tag, string format, params object[] args) => Write("I", tag, string.Format(format, args));
		public static int Warn(string tag, string format, params object[] args) => Write("W", tag, string.Format(format, args));
		public static int Error(string tag, string format, params object[] args) => Write("E", tag, string.Format(format, args));
		public static int Error(string tag, Java.Lang.Throwable tr, string msg) => Write("E", tag, msg + " " + tr?.Message);
		public static int Error(string tag, string msg, Java.Lang.Throwable tr) => Write("E", tag, msg + " " + tr?.Message);

		/// <summary>Set by the host: where log lines go (null: nowhere).</summary>
		public static Action<string> Sink { get; set; }

		private static int Write(string level, string tag, string msg)
		{
			Sink?.Invoke(level + "/" + tag + ": " + msg);
			return 0;
		}
	}

	public sealed class Size : Java.Lang.Object
	{
		public Size(int width, int height) { Width = width; Height = height; }
		public int Width { get; }
		public int Height { get; }
	}
}
