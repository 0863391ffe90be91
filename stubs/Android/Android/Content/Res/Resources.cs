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

		public static Resources Instance => System;

		public DisplayMetrics DisplayMetrics => Device.DisplayMetrics;

		public Configuration Configuration { get; } = new Configuration();

		public string GetString(int id)
		{
			if ((id >> 16) == 0x0104)
				return Android.Resource.String.Text(ResourceTable.NameOf("string", id));
			return ResourceTable.String(id);
		}

		public string GetString(int id, params Java.Lang.Object[] formatArgs) => Format(GetString(id), formatArgs.Cast<object>().ToArray());

		public string GetString(int id, params object[] formatArgs) => Format(GetString(id), formatArgs);

		/// <summary>Java's %s / %1$s / %d placeholders.</summary>
		internal static string Format(string format, object[] args)
		{
			var next = 0;
			return global::System.Text.RegularExpressions.Regex.Replace(format, @"%(?:(\d+)\$)?[sdf]", m =>
			{
				var i = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
				return i < args.Length ? Convert.ToString(args[i], CultureInfo.CurrentCulture) : m.Value;
			}).Replace("%%", "%");
		}

		public Java.Lang.ICharSequence GetTextFormatted(int id) => new Java.Lang.String(GetString(id));

		public string GetText(int id) => GetString(id);

		public string[] GetStringArray(int id)
		{
			foreach (var n in ResourceTable.NamesOf("array", id))
			{
				var v = ResourceTable.Value("string-array", n) ?? ResourceTable.Value("array", n);
				if (v != null)
					return v.Split('\n');
			}
			throw new NotFoundException("String array resource ID #0x" + id.ToString("x"));
		}


		public Color GetColor(int id) => new Color(ColorValue(id));

		public Color GetColor(int id, Theme theme) => GetColor(id);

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
			return 0;
		}

		public ColorStateList GetColorStateList(int id) => ColorStateList.ValueOf(GetColor(id));

		public ColorStateList GetColorStateList(int id, Theme theme) => GetColorStateList(id);

		public Drawable GetDrawable(int id) => ResourceTable.Drawable(id);

		public Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);

		public float GetDimension(int id)
		{
			foreach (var n in ResourceTable.NamesOf("dimen", id))
			{
				var v = ResourceTable.Value("dimen", n);
				if (v != null)
					return LayoutBuilder.ParseDimension(v);
			}
			return 0;
		}

		public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));

		public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);

		public int GetInteger(int id)
		{
			foreach (var n in ResourceTable.NamesOf("integer", id))
			{
				var v = ResourceTable.Value("integer", n);
				if (v != null)
					return int.Parse(v, CultureInfo.InvariantCulture);
			}
			return 0;
		}

		public bool GetBoolean(int id)
		{
			foreach (var n in ResourceTable.NamesOf("bool", id))
				return ResourceTable.Value("bool", n) == "true";
			return false;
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

		public string GetResourceName(int resid) => ResourceTable.NameOf("id", resid);

		public string GetResourceEntryName(int resid) => ResourceTable.NameOf("id", resid) ?? ResourceTable.NameOf("drawable", resid);

		public Theme NewTheme() => new Theme();

		public sealed class Theme : Java.Lang.Object
		{

			public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
			{
				outValue.ResourceId = 0;
				outValue.Data = 0;
				return false;
			}

			public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(null, attrs);

			public TypedArray ObtainStyledAttributes(int resid, int[] attrs) => new TypedArray(null, attrs);

			public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(set, attrs);
		}

		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException() { }
			public NotFoundException(string name) : base(name) { }
		}
	}

	public enum Orientation
	{
		Undefined = 0,
		Portrait = 1,
		Landscape = 2,
	}

	public class Configuration : Java.Lang.Object
	{
		public Orientation Orientation { get; set; } = Orientation.Portrait;
		public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
		public int ScreenWidthDp => (int)(Device.DisplayMetrics.WidthPixels / Device.DisplayMetrics.Density);
		public int SmallestScreenWidthDp => (int)(Math.Min(Device.DisplayMetrics.WidthPixels, Device.DisplayMetrics.HeightPixels) / Device.DisplayMetrics.Density);
		public float FontScale { get; set; } = 1;
		public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
		public UiMode UiMode { get; set; } = UiMode.NightNo;
	}

	[Flags]
	public enum ScreenLayout
	{
		SizeMask = 15,
		SizeSmall = 1,
		SizeNormal = 2,
		SizeLarge = 3,
		SizeXlarge = 4,
	}

	[Flags]
	public enum UiMode
	{
		NightMask = 48,
		NightNo = 16,
		NightYes = 32,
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

		public int DefaultColor => _colors.Length > 0 ? _colors[_colors.Length - 1] : 0;

		public int GetColorForState(int[] stateSet, Color defaultColor)
		{
			for (var i = 0; i < _states.Length; i++)
				if (_states[i].All(s => s < 0 ? !stateSet.Contains(-s) : stateSet.Contains(s)))
					return _colors[i];
			return defaultColor.ToArgb();
		}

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

		public int Length() => _attrs.Length;
		public int IndexCount => Enumerable.Range(0, _attrs.Length).Count(i => Raw(i) != null);
		public int GetIndex(int at) => Enumerable.Range(0, _attrs.Length).Where(i => Raw(i) != null).ElementAt(at);
		public bool HasValue(int index) => Raw(index) != null;
		public string GetString(int index) => Raw(index) is string s ? LayoutBuilder.ResolveString(null, s) : null;
		public Java.Lang.ICharSequence GetTextFormatted(int index) => GetString(index) is string s ? new Java.Lang.String(s) : null;
		public string GetText(int index) => GetString(index);
		public bool GetBoolean(int index, bool defValue) => Raw(index) is string s ? s == "true" : defValue;
		public int GetInt(int index, int defValue) => Raw(index) is string s && int.TryParse(s, out var i) ? i : defValue;
		public int GetInteger(int index, int defValue) => GetInt(index, defValue);
		public float GetFloat(int index, float defValue) => Raw(index) is string s && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defValue;
		public float GetDimension(int index, float defValue) => Raw(index) is string s ? LayoutBuilder.ParseDimension(s) : defValue;
		public int GetDimensionPixelSize(int index, int defValue) => Raw(index) is string s ? (int)Math.Round(LayoutBuilder.ParseDimension(s)) : defValue;
		public int GetDimensionPixelOffset(int index, int defValue) => Raw(index) is string s ? (int)LayoutBuilder.ParseDimension(s) : defValue;
		public int GetResourceId(int index, int defValue) => XmlAttributeSet.ResourceIdOf(Raw(index)) ?? defValue;
		public Color GetColor(int index, Color defValue) => Raw(index) is string s && s.StartsWith("#") ? Color.ParseColor(s) : defValue;
		public Color GetColor(int index, int defValue) => GetColor(index, new Color(defValue));
		public ColorStateList GetColorStateList(int index) => Raw(index) is string s && s.StartsWith("#") ? ColorStateList.ValueOf(Color.ParseColor(s)) : null;
		public Drawable GetDrawable(int index) => Raw(index) is string s ? LayoutBuilder.ResolveDrawable(s) : null;
		public void Recycle() { }
	}
}
