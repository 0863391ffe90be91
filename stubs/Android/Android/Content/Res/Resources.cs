// Stand-in for Android.Content.Res: resources read from the app's XML (strings, colors, dimens) through the stand-in's resource table.
using System;
using System.Globalization;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.StandIn;
using Android.Util;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources System = new Resources();

		public DisplayMetrics DisplayMetrics => Device.DisplayMetrics;

		public Configuration Configuration { get; } = new Configuration();


		public Color GetColor(int id) => new Color(ColorValue(id));

		internal static int ColorValue(int id)
		{
			switch (id)
			{
				case Android.Resource.Color.White: return unchecked((int)0xffffffff);
				case Android.Resource.Color.Black: return unchecked((int)0xff000000);
				case Android.Resource.Color.Transparent: return 0;
			}
			foreach (var n in ResourceTable.NamesOf("color", id))
			{
				var v = ResourceTable.Value("color", n);
				if (v != null && v.StartsWith("#"))
					return Color.ParseColor(v).ToArgb();
			}
			// An unknown id gives 0 here, unlike Android, which throws
			// Resources.NotFoundException.
			return 0;
		}

		public ColorStateList GetColorStateList(int id) => ColorStateList.ValueOf(GetColor(id));

		public Drawable GetDrawable(int id) => ResourceTable.Drawable(id);

		public int GetInteger(int id)
		{
			foreach (var n in ResourceTable.NamesOf("integer", id))
			{
				var v = ResourceTable.Value("integer", n);
				if (v != null)
					return int.Parse(v, CultureInfo.InvariantCulture);
			}
			// Android throws Resources.NotFoundException here, where this stub returns 0.
			return 0;
		}

		/// <summary>The id of a resource by name and type ("drawable", "string"...); 0 if none.</summary>
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			var kind = defType;
			if (name.Contains('/'))
			{
				kind = name.Substring(name.IndexOf(':') + 1, name.IndexOf('/') - name.IndexOf(':') - 1);
				name = name.Substring(name.IndexOf('/') + 1);
			}
			if (kind == "android")
				return 0;
			var id = ResourceTable.IdOf(kind, name);
			return ResourceTable.NamesOf(kind, id).Contains(name) ? id : 0;
		}

		public Theme NewTheme() => new Theme();

		public sealed class Theme : Java.Lang.Object
		{

			/// <summary>
			/// Never resolves, unlike Android, which looks the attribute up in the theme.
			/// </summary>
			public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
			{
				outValue.ResourceId = 0;
				outValue.Data = 0;
				return false;
			}
		}

		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException(string name) : base(name) { }
		}
	}

	public enum Orientation
	{
		Portrait = 1,
		Landscape = 2,
	}

	public class Configuration : Java.Lang.Object
	{
		public Orientation Orientation { get; set; } = Orientation.Portrait;
		public int SmallestScreenWidthDp => (int)(Math.Min(Device.DisplayMetrics.WidthPixels, Device.DisplayMetrics.HeightPixels) / Device.DisplayMetrics.Density);
	}

	public class ColorStateList : Java.Lang.Object
	{
		private readonly int[][] _states;
		private readonly int[] _colors;

		public ColorStateList(int[][] states, int[] colors)
		{
			_states = states;
			_colors = colors;
		}

		public static ColorStateList ValueOf(Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });

		/// <summary>
		/// Android uses the color of the first entry with an empty state set, or else the first
		/// color; this gives the last color instead.
		/// </summary>
		public int DefaultColor => _colors.Length > 0 ? _colors[_colors.Length - 1] : 0;

	}

	/// <summary>Styled attributes: index i is the attribute with id attrs[i], read from the layout element by name.</summary>
	public class TypedArray : Java.Lang.Object
	{
		private readonly XmlAttributeSet _set;
		private readonly int[] _attrs;

		internal TypedArray(IAttributeSet set, int[] attrs)
		{
			_set = set as XmlAttributeSet;
			_attrs = attrs ?? new int[0];
		}

		private string Raw(int index)
		{
			if (_set == null || index < 0 || index >= _attrs.Length)
				return null;
			foreach (var name in ResourceTable.NamesOf("attr", _attrs[index]))
			{
				var local = name.StartsWith("android_", StringComparison.Ordinal) ? name.Substring(8) : name;
				for (var i = 0; i < _set.AttributeCount; i++)
					if (string.Equals(_set.GetAttributeName(i), local, StringComparison.OrdinalIgnoreCase))
						return _set.GetAttributeValue(i);
			}
			return null;
		}

		public int IndexCount => Enumerable.Range(0, _attrs.Length).Count(i => Raw(i) != null);
		public int GetIndex(int at) => Enumerable.Range(0, _attrs.Length).Where(i => Raw(i) != null).ElementAt(at);
		public float GetFloat(int index, float defValue) => Raw(index) is string s && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defValue;
		public int GetDimensionPixelSize(int index, int defValue) => Raw(index) is string s ? (int)Math.Round(LayoutBuilder.ParseDimension(s)) : defValue;
		public int GetDimensionPixelOffset(int index, int defValue) => Raw(index) is string s ? (int)LayoutBuilder.ParseDimension(s) : defValue;
		public int GetResourceId(int index, int defValue) => XmlAttributeSet.ResourceIdOf(Raw(index)) ?? defValue;
		public Drawable GetDrawable(int index) => Raw(index) is string s ? LayoutBuilder.ResolveDrawable(s) : null;
		/// <summary>
		/// Does nothing, unlike Android, where the array must not be used after it is recycled.
		/// </summary>
		public void Recycle() { }
	}
}
