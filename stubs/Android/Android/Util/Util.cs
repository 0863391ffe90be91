// Stand-in for Android.Util: attribute sets, display metrics, typed values, logging to the console.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Util
{
	public interface IAttributeSet : IJavaObject
	{
	}

	public enum DisplayMetricsDensity
	{
		Medium = 160,
		Xxhigh = 480,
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
		public int Data { get; set; }
		public int ResourceId { get; set; }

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

	public static class Log
	{
		public static int Debug(string tag, string msg) => Write("D", tag, msg);

		/// <summary>Set by the host: where log lines go (null: nowhere).</summary>
		public static Action<string> Sink { get; set; }

		private static int Write(string level, string tag, string msg)
		{
			Sink?.Invoke(level + "/" + tag + ": " + msg);
			// Always gives 0 and writes to Sink, unlike Android's Log, which writes to the system
			// log and returns the number of bytes written.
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
