// Stand-in for Android.Graphics.Color: an ARGB value.
using System;
using System.Globalization;

namespace Android.Graphics
{
	public struct Color : IEquatable<Color>
	{
		private int _argb;

		public Color(int argb) { _argb = argb; }
		public Color(int r, int g, int b) : this(r, g, b, 255) { }
		public Color(int r, int g, int b, int a) { _argb = unchecked((a & 255) << 24 | (r & 255) << 16 | (g & 255) << 8 | (b & 255)); }

		public byte A { get => (byte)(_argb >> 24); set => _argb = unchecked((int)((uint)_argb & 0x00ffffff | (uint)value << 24)); }
		public byte R { get => (byte)(_argb >> 16); set => _argb = unchecked((int)((uint)_argb & 0xff00ffff | (uint)value << 16)); }
		public byte G { get => (byte)(_argb >> 8); set => _argb = unchecked((int)((uint)_argb & 0xffff00ff | (uint)value << 8)); }
		public byte B { get => (byte)_argb; set => _argb = unchecked((int)((uint)_argb & 0xffffff00 | value)); }

		public int ToArgb() => _argb;

		public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);
		public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);

		/// <summary>"#RRGGBB" or "#AARRGGBB" (also "#RGB").</summary>
		public static Color ParseColor(string colorString)
		{
			// Unlike Android, this trims whitespace, does not require the '#' and expands 3- or
			// 4-digit shorthand. Android also accepts color names; here they throw
			// FormatException.
			var s = colorString.Trim().TrimStart('#');
			if (s.Length == 3 || s.Length == 4)
				s = string.Concat(Array.ConvertAll(s.ToCharArray(), c => new string(c, 2)));
			var v = uint.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			if (s.Length <= 6)
				v |= 0xff000000;
			return new Color(unchecked((int)v));
		}

		public static implicit operator int(Color c) => c._argb;

		public bool Equals(Color other) => other._argb == _argb;
		public override bool Equals(object obj) => obj is Color c && c._argb == _argb;
		public override int GetHashCode() => _argb;
		public static bool operator ==(Color a, Color b) => a._argb == b._argb;
		public static bool operator !=(Color a, Color b) => a._argb != b._argb;
		public override string ToString() => "#" + unchecked((uint)_argb).ToString("X8");

		public static Color Transparent => new Color(0);
		public static Color Black => new Color(unchecked((int)0xff000000));
		public static Color White => new Color(unchecked((int)0xffffffff));
		public static Color Red => new Color(unchecked((int)0xffff0000));
		public static Color Gray => new Color(unchecked((int)0xff808080));
		public static Color DarkGray => new Color(unchecked((int)0xffa9a9a9));
		public static Color LightGray => new Color(unchecked((int)0xffd3d3d3));
		public static Color LightGreen => new Color(unchecked((int)0xff90ee90));
		public static Color ForestGreen => new Color(unchecked((int)0xff228b22));
		public static Color Purple => new Color(unchecked((int)0xff800080));
	}
}
