// Stand-in for Android's layout and menu inflation: builds views from the app's layout XML (element = view class, AppCompat's widget substitution in AppCompat activities, android:id matched to Resource.Id by name).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
	public static class LayoutBuilder
	{
		internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		private static Dictionary<string, Type> _viewTypes;
		private static readonly Dictionary<int, Func<Context, View>> Builtin = new Dictionary<int, Func<Context, View>>
		{
			[Android.Resource.Layout.SimpleListItem1] = c => new TextView(c) { Id = Android.Resource.Id.Text1 },
			[Android.Resource.Layout.SimpleSpinnerItem] = c => new TextView(c) { Id = Android.Resource.Id.Text1 },
			[Android.Resource.Layout.SimpleSpinnerDropDownItem] = c => new CheckedTextView(c) { Id = Android.Resource.Id.Text1 },
			[Android.Resource.Layout.SimpleDropDownItem1Line] = c => new TextView(c) { Id = Android.Resource.Id.Text1 },
			[Android.Resource.Layout.SimpleListItemSingleChoice] = c => new CheckedTextView(c) { Id = Android.Resource.Id.Text1 },
			[Android.Resource.Layout.SimpleListItemMultipleChoice] = c => new CheckedTextView(c) { Id = Android.Resource.Id.Text1 },
		};

		/// <summary>Inflates the layout with id <paramref name="resource"/> (Resources/*/layout/&lt;name&gt;.xml).</summary>
		public static View Inflate(Context context, int resource, ViewGroup root, bool attachToRoot)
		{
			if (Builtin.TryGetValue(resource, out var make))
			{
				var v = make(context);
				// Android leaves layout params unset when root is null and generates them from
				// root otherwise; here built-in items always get plain MATCH_PARENT × WRAP_CONTENT
				// params.
				v.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
				if (root != null && attachToRoot)
				{
					root.AddView(v);
					return root;
				}
				return v;
			}
			var file = ResourceTable.FindFile("layout", resource, out var name);
			if (file == null)
				throw new InflateException("Binary XML file: layout resource 0x" + resource.ToString("x") + " (" + (name ?? "no Resource.Layout name") + ") not found under Resources/*/layout/");
			return Inflate(context, XDocument.Load(file).Root, root, attachToRoot, name);
		}

		private static View Inflate(Context context, XElement element, ViewGroup root, bool attachToRoot, string layoutName)
		{
			if (element.Name.LocalName == "merge")
			{
				if (root == null || !attachToRoot)
					throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true (" + layoutName + ")");
				AddChildren(context, element, root);
				return root;
			}
			var view = Create(context, element, root);
			if (root != null && attachToRoot)
			{
				root.AddView(view, view.LayoutParameters);
				return root;
			}
			return view;
		}

		private static View Create(Context context, XElement e, ViewGroup parent)
		{
			var attrs = new XmlAttributeSet(e);
			View view;
			var tag = e.Name.LocalName;
			if (tag == "include")
			{
				var layout = attrs.GetAttributeValue(null, "layout");
				// A missing layout attribute throws NullReferenceException here; Android throws an
				// InflateException asking for a layout in the include tag.
				var id = ResourceTable.IdOf("layout", layout.Substring(layout.IndexOf('/') + 1));
				var file = ResourceTable.FindFile("layout", id, out _);
				if (file == null)
					throw new InflateException("include: layout " + layout + " not found");
				var included = XDocument.Load(file).Root;
				if (included.Name.LocalName == "merge")
				{
					AddChildren(context, included, parent);
					return null;
				}
				view = Create(context, included, parent);
				if (attrs.Has("id"))
					SetIdFromXml(view, attrs.GetAttributeValue(AndroidNs.NamespaceName, "id"));
				if (attrs.Has("visibility"))
					view.Visibility = ParseVisibility(attrs.Get("visibility"));
				if (attrs.Has("layout_width") && parent != null)
					view.LayoutParameters = parent.GenerateLayoutParams(attrs);
				return view;
			}
			// Both tags give a plain FrameLayout holding the fragment; Android puts the fragment's
			// own view in place of a <fragment> tag.
			if (tag == "fragment" || tag == "androidx.fragment.app.FragmentContainerView" && attrs.Get("name") != null)
				return FragmentInLayout(context, attrs, parent);
			var type = ResolveViewType(tag == "view" ? (string)e.Attribute("class") : tag);
			if (type == null)
				throw new InflateException("Binary XML file: Error inflating class " + tag);
			type = Substitute(type, context);
			view = Construct(type, context, attrs);
			if (!view.AttributesApplied)
				ApplyViewAttributes(view, attrs);
			// The layout's root gets params read over a WRAP_CONTENT default even with no parent
			// view; Android leaves them unset then.
			view.LayoutParameters = parent != null ? parent.GenerateLayoutParams(attrs) : ReadLayoutParams(attrs, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
			if (view is ViewGroup group)
				AddChildren(context, e, group);
			view.FinishInflate();
			return view;
		}

		private static void AddChildren(Context context, XElement e, ViewGroup group)
		{
			foreach (var child in e.Elements())
			{
				var name = child.Name.LocalName;
				// Android's inflater handles these instead: requestFocus focuses the parent and
				// tag sets a keyed tag on it.
				if (name == "requestFocus" || name == "tag")
					continue;
				var v = Create(context, child, group);
				if (v != null)
					group.AddView(v, v.LayoutParameters);
			}
		}

		private static View FragmentInLayout(Context context, XmlAttributeSet attrs, ViewGroup parent)
		{
			var container = new FrameLayout(context);
			ApplyViewAttributes(container, attrs);
			container.LayoutParameters = parent != null ? parent.GenerateLayoutParams(attrs) : null;
			var className = attrs.Get("name") ?? attrs.GetAttributeValue(null, "class");
			var type = FindTypeIgnoreCase(className);
			if (type == null)
				throw new InflateException("Error inflating class fragment " + className);
			var activity = context.FindActivity() as AndroidX.Fragment.App.FragmentActivity;
			if (activity == null)
				throw new InflateException("<fragment> needs a FragmentActivity");
			var fragment = (AndroidX.Fragment.App.Fragment)Activator.CreateInstance(type, true);
			activity.SupportFragmentManager.AddInLayout(fragment, container, attrs.Get("tag"));
			return container;
		}

		private static readonly Dictionary<Type, Type> AppCompatWidgets = new Dictionary<Type, Type>
		{
			[typeof(TextView)] = typeof(AndroidX.AppCompat.Widget.AppCompatTextView),
			[typeof(Button)] = typeof(AndroidX.AppCompat.Widget.AppCompatButton),
			[typeof(EditText)] = typeof(AndroidX.AppCompat.Widget.AppCompatEditText),
			[typeof(ImageView)] = typeof(AndroidX.AppCompat.Widget.AppCompatImageView),
			[typeof(ImageButton)] = typeof(AndroidX.AppCompat.Widget.AppCompatImageButton),
			[typeof(RadioButton)] = typeof(AndroidX.AppCompat.Widget.AppCompatRadioButton),
			[typeof(CheckBox)] = typeof(AndroidX.AppCompat.Widget.AppCompatCheckBox),
			[typeof(SeekBar)] = typeof(AndroidX.AppCompat.Widget.AppCompatSeekBar),
			[typeof(Spinner)] = typeof(AndroidX.AppCompat.Widget.AppCompatSpinner),
		};

		private static Dictionary<Type, Type> _supportTwins;

		/// <summary>
		/// The class Android really builds for a layout element: in an AppCompatActivity the plain widgets
		/// become their AppCompat versions (AppCompatViewInflater); and an androidx/material view is built as
		/// its Android.Support.* twin (one Java class after jetifier, a subclass here), so code that looks it
		/// up as either type finds it.
		/// </summary>
		private static Type Substitute(Type type, Context context)
		{
			// AppCompat's inflater also swaps CheckedTextView, AutoCompleteTextView,
			// MultiAutoCompleteTextView, RatingBar and ToggleButton, which this table leaves
			// unchanged.
			if (context.FindActivity() is AndroidX.AppCompat.App.AppCompatActivity && AppCompatWidgets.TryGetValue(type, out var compat))
				type = compat;
			if (_supportTwins == null)
			{
				var twins = new Dictionary<Type, Type>();
				foreach (var t in Device.SafeTypes(typeof(LayoutBuilder).Assembly))
				{
					var b = t.BaseType;
					if (t.Namespace == null || !t.Namespace.StartsWith("Android.Support.", StringComparison.Ordinal) || t.IsAbstract || b == null || !typeof(View).IsAssignableFrom(t))
						continue;
					if (b.Namespace != null && (b.Namespace.StartsWith("AndroidX.", StringComparison.Ordinal) || b.Namespace.StartsWith("Google.Android.Material.", StringComparison.Ordinal)))
						twins[b] = twins.ContainsKey(b) ? null : t;
				}
				_supportTwins = twins;
			}
			return _supportTwins.TryGetValue(type, out var twin) && twin != null ? twin : type;
		}

		private static View Construct(Type type, Context context, IAttributeSet attrs)
		{
			var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
			try
			{
				if (ctor != null)
					return (View)ctor.Invoke(new object[] { context, attrs });
				// Android's inflater only uses the (Context, AttributeSet) constructor, so views
				// with just a Context constructor inflate here but fail on a device.
				ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context) }, null);
				if (ctor != null)
					return (View)ctor.Invoke(new object[] { context });
			}
			catch (TargetInvocationException ex)
			{
				throw new InflateException("Binary XML file: Error inflating class " + type.FullName + ": " + ex.InnerException?.Message, ex.InnerException);
			}
			throw new InflateException("Binary XML file: Error inflating class " + type.FullName + " (no (Context, IAttributeSet) constructor)");
		}

		/// <summary>Layout element names: a plain name is an android.widget/view/webkit class; a dotted one matches a .NET type's full name, case aside.</summary>
		public static Type ResolveViewType(string name)
		{
			if (name == null)
				return null;
			if (_viewTypes == null)
			{
				// Matching ignores case, so a wrongly capitalised element name resolves here
				// though Java class lookup on a device is case-sensitive.
				var map = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
				foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
					foreach (var t in Device.SafeTypes(a))
					{
						if (!typeof(View).IsAssignableFrom(t) || t.IsAbstract || t.FullName == null)
							continue;
						map.TryAdd(t.FullName.Replace('+', '.'), t);
						var reg = t.GetCustomAttribute<Runtime.RegisterAttribute>(false);
						if (reg != null)
							map.TryAdd(reg.Name.Replace('/', '.'), t);
					}
				_viewTypes = map;
			}
			if (!name.Contains('.'))
			{
				// Android's phone inflater also tries the android.app. prefix for plain names.
				foreach (var ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
					if (_viewTypes.TryGetValue(ns + name, out var t))
						return t;
				return null;
			}
			if (_viewTypes.TryGetValue(name, out var found))
				return found;
			if (name.StartsWith("com.", StringComparison.Ordinal) && _viewTypes.TryGetValue(name.Substring(4), out found))
				return found;
			_viewTypes = null;
			return FindTypeIgnoreCase(name);
		}

		private static Type FindTypeIgnoreCase(string name)
		{
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
				foreach (var t in Device.SafeTypes(a))
					if (string.Equals(t.FullName?.Replace('+', '.'), name, StringComparison.OrdinalIgnoreCase))
						return t;
			return null;
		}

		// ---- attributes ----

		internal static void SetIdFromXml(View view, string value)
		{
			if (value == null)
				return;
			var name = value.Substring(value.IndexOf('/') + 1);
			if (value.StartsWith("@android:id/", StringComparison.Ordinal))
				view.Id = ResourceTable.IdOf("id", AndroidName(name));
			else
			{
				view.Id = ResourceTable.IdOf("id", name);
				view.IdName = name;
			}
		}

		/// <summary>android:id/text1 → Android.Resource.Id.Text1.</summary>
		private static string AndroidName(string name) => string.Concat(name.Split('_').Select(p => p.Length == 0 ? p : char.ToUpperInvariant(p[0]) + p.Substring(1)));

		/// <summary>The attributes every view reads (View's own constructor calls this with the set it is given).</summary>
		public static void ApplyViewAttributes(View view, IAttributeSet attrs)
		{
			if (!(attrs is XmlAttributeSet set))
				return;
			view.AttributesApplied = true;
			SetIdFromXml(view, set.Get("id"));
			if (set.Has("visibility"))
				view.Visibility = ParseVisibility(set.Get("visibility"));
			if (set.Has("enabled"))
				view.Enabled = ParseBool(set.Get("enabled"));
			if (set.Has("clickable"))
				view.Clickable = ParseBool(set.Get("clickable"));
			if (set.Has("focusable"))
				view.Focusable = ParseBool(set.Get("focusable"));
			if (set.Has("contentDescription"))
				view.ContentDescription = ResolveString(view.Context, set.Get("contentDescription"));
			if (set.Has("tag"))
				view.Tag = ResolveString(view.Context, set.Get("tag"));
			if (set.Has("background"))
				view.Background = ResolveDrawable(set.Get("background"));
			if (set.Has("minHeight"))
				view.MinimumHeight = (int)ParseDimension(set.Get("minHeight"));
			// Android also applies paddingLeft, paddingTop, paddingStart and the other per-side
			// attributes; only android:padding is read here.
			if (set.Has("padding"))
			{
				var p = (int)ParseDimension(set.Get("padding"));
				view.SetPadding(p, p, p, p);
			}
		}

		internal static void ApplyTextAttributes(TextView view, IAttributeSet attrs)
		{
			if (!(attrs is XmlAttributeSet set))
				return;
			if (set.Has("inputType"))
				view.InputType = ParseInputType(set.Get("inputType"));
			if (set.Has("hint"))
				view.Hint = ResolveString(view.Context, set.Get("hint"));
			if (set.Has("text"))
				view.Text = ResolveString(view.Context, set.Get("text"));
			if (set.Has("maxLines"))
				view.SetMaxLines(int.Parse(set.Get("maxLines"), CultureInfo.InvariantCulture));
			if (set.Has("singleLine") && ParseBool(set.Get("singleLine")))
				view.SetSingleLine(true);
			if (set.Has("password") && ParseBool(set.Get("password")))
				view.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
			if (set.Has("maxLength"))
				view.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(int.Parse(set.Get("maxLength"), CultureInfo.InvariantCulture)) });
			if (set.Has("gravity"))
				view.Gravity = ParseGravity(set.Get("gravity"));
			if (set.Has("imeOptions"))
				view.ImeOptions = ParseImeOptions(set.Get("imeOptions"));
			if (view is CompoundButton button && set.Has("checked"))
				button.Checked = ParseBool(set.Get("checked"));
		}

		internal static ViewGroup.LayoutParams ReadLayoutParams(IAttributeSet attrs, ViewGroup.LayoutParams lp)
		{
			if (!(attrs is XmlAttributeSet set))
				return lp;
			if (set.Has("layout_width"))
				lp.Width = ParseSize(set.Get("layout_width"));
			if (set.Has("layout_height"))
				lp.Height = ParseSize(set.Get("layout_height"));
			if (lp is ViewGroup.MarginLayoutParams m)
			{
				if (set.Has("layout_margin"))
				{
					var v = (int)ParseDimension(set.Get("layout_margin"));
					m.SetMargins(v, v, v, v);
				}
				// Android ignores side margins when layout_margin is set; here they override it,
				// and start/end map to left/right whatever the layout direction.
				if (set.Has("layout_marginLeft")) m.LeftMargin = (int)ParseDimension(set.Get("layout_marginLeft"));
				if (set.Has("layout_marginStart")) m.LeftMargin = (int)ParseDimension(set.Get("layout_marginStart"));
				if (set.Has("layout_marginTop")) m.TopMargin = (int)ParseDimension(set.Get("layout_marginTop"));
				if (set.Has("layout_marginRight")) m.RightMargin = (int)ParseDimension(set.Get("layout_marginRight"));
				if (set.Has("layout_marginEnd")) m.RightMargin = (int)ParseDimension(set.Get("layout_marginEnd"));
				if (set.Has("layout_marginBottom")) m.BottomMargin = (int)ParseDimension(set.Get("layout_marginBottom"));
			}
			if (lp is LinearLayout.LayoutParams ll)
			{
				if (set.Has("layout_weight"))
					ll.Weight = float.Parse(set.Get("layout_weight"), CultureInfo.InvariantCulture);
				if (set.Has("layout_gravity"))
					ll.Gravity = ParseGravity(set.Get("layout_gravity"));
			}
			if (lp is FrameLayout.LayoutParams fl && set.Has("layout_gravity"))
				fl.Gravity = ParseGravity(set.Get("layout_gravity"));
			return lp;
		}

		internal static ViewStates ParseVisibility(string v) => v == "gone" ? ViewStates.Gone : v == "invisible" ? ViewStates.Invisible : ViewStates.Visible;

		internal static bool ParseBool(string v) => v == "true";

		internal static int ParseSize(string v)
		{
			switch (v)
			{
				case "match_parent":
				case "fill_parent": return ViewGroup.LayoutParams.MatchParent;
				case "wrap_content": return ViewGroup.LayoutParams.WrapContent;
				default: return (int)ParseDimension(v);
			}
		}

		/// <summary>"12dp", "14sp", "3px", "@dimen/x" in pixels.</summary>
		public static float ParseDimension(string v)
		{
			if (string.IsNullOrEmpty(v))
				return 0;
			if (v.StartsWith("@dimen/", StringComparison.Ordinal))
				return ParseDimension(ResourceTable.Value("dimen", v.Substring(7)) ?? "0");
			// Android resolves ?attr and other references; they give 0 here.
			if (v.StartsWith("?", StringComparison.Ordinal) || v.StartsWith("@", StringComparison.Ordinal))
				return 0;
			var density = Device.DisplayMetrics.Density;
			foreach (var (unit, factor) in new[] { ("dip", density), ("dp", density), ("sp", Device.DisplayMetrics.ScaledDensity), ("px", 1f), ("pt", Device.DisplayMetrics.Xdpi / 72f), ("mm", Device.DisplayMetrics.Xdpi / 25.4f), ("in", Device.DisplayMetrics.Xdpi) })
				if (v.EndsWith(unit, StringComparison.Ordinal))
					return float.Parse(v.Substring(0, v.Length - unit.Length), CultureInfo.InvariantCulture) * factor;
			return float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0;
		}

		/// <summary>"@string/x" from values/strings.xml, "@android:string/x", or the literal text.</summary>
		public static string ResolveString(Context context, string v)
		{
			if (v == null)
				return null;
			if (v.StartsWith("@string/", StringComparison.Ordinal))
				return ResourceTable.Value("string", v.Substring(8)) ?? throw new Content.Res.Resources.NotFoundException("String resource " + v + " not in Resources/*/values/*.xml");
			if (v.StartsWith("@android:string/", StringComparison.Ordinal))
				return Android.Resource.String.Text(AndroidName(v.Substring(16)));
			return v.Replace("\\n", "\n");
		}

		internal static Graphics.Drawables.Drawable ResolveDrawable(string v)
		{
			if (v.StartsWith("#", StringComparison.Ordinal))
				return new Graphics.Drawables.ColorDrawable(Graphics.Color.ParseColor(v));
			if (v.StartsWith("@color/", StringComparison.Ordinal))
			{
				var c = ResourceTable.Value("color", v.Substring(7));
				// A color resource that references another color gives transparent here; Android
				// follows the reference.
				return new Graphics.Drawables.ColorDrawable(c != null && c.StartsWith("#") ? Graphics.Color.ParseColor(c) : Graphics.Color.Transparent);
			}
			// Drawable resources become a BlankDrawable that only keeps the name and draws
			// nothing.
			return new BlankDrawable(v.Substring(v.IndexOf('/') + 1));
		}

		internal static GravityFlags ParseGravity(string v)
		{
			var g = GravityFlags.NoGravity;
			foreach (var part in v.Split('|'))
			{
				var name = string.Concat(part.Trim().Split('_').Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1)));
				if (Enum.TryParse<GravityFlags>(name, out var f))
					g |= f;
			}
			return g;
		}

		internal static InputTypes ParseInputType(string v)
		{
			var t = InputTypes.Null;
			// Android also maps values such as textPersonName and textPostalAddress; unlisted ones
			// add nothing here.
			foreach (var part in v.Split('|').Select(p => p.Trim()))
			{
				switch (part)
				{
					case "text": t |= InputTypes.ClassText; break;
					case "textPassword": t |= InputTypes.ClassText | InputTypes.TextVariationPassword; break;
					case "textVisiblePassword": t |= InputTypes.ClassText | InputTypes.TextVariationVisiblePassword; break;
					case "textEmailAddress": t |= InputTypes.ClassText | InputTypes.TextVariationEmailAddress; break;
					case "textUri": t |= InputTypes.ClassText | InputTypes.TextVariationUri; break;
					case "textMultiLine": t |= InputTypes.ClassText | InputTypes.TextFlagMultiLine; break;
					case "textCapCharacters": t |= InputTypes.ClassText | InputTypes.TextFlagCapCharacters; break;
					case "textCapWords": t |= InputTypes.ClassText | InputTypes.TextFlagCapWords; break;
					case "textCapSentences": t |= InputTypes.ClassText | InputTypes.TextFlagCapSentences; break;
					case "textNoSuggestions": t |= InputTypes.ClassText | InputTypes.TextFlagNoSuggestions; break;
					case "number": t |= InputTypes.ClassNumber; break;
					case "numberDecimal": t |= InputTypes.ClassNumber | InputTypes.NumberFlagDecimal; break;
					case "numberSigned": t |= InputTypes.ClassNumber | InputTypes.NumberFlagSigned; break;
					case "numberPassword": t |= InputTypes.ClassNumber | InputTypes.NumberVariationPassword; break;
					case "phone": t |= InputTypes.ClassPhone; break;
					case "date": t |= InputTypes.ClassDatetime | InputTypes.DatetimeVariationDate; break;
					case "time": t |= InputTypes.ClassDatetime | InputTypes.DatetimeVariationTime; break;
					case "datetime": t |= InputTypes.ClassDatetime; break;
				}
			}
			return t;
		}

		internal static Views.InputMethods.ImeAction ParseImeOptions(string v)
		{
			var a = Views.InputMethods.ImeAction.ImeNull;
			foreach (var part in v.Split('|').Select(p => p.Trim()))
			{
				// Android also accepts actionPrevious, actionNone and flags such as
				// flagNoExtractUi; these are dropped here.
				switch (part)
				{
					case "actionDone": a |= Views.InputMethods.ImeAction.Done; break;
					case "actionNext": a |= Views.InputMethods.ImeAction.Next; break;
					case "actionSearch": a |= Views.InputMethods.ImeAction.Search; break;
					case "actionGo": a |= Views.InputMethods.ImeAction.Go; break;
					case "actionSend": a |= Views.InputMethods.ImeAction.Send; break;
				}
			}
			return a;
		}
	}

	/// <summary>The attributes of one layout element.</summary>
	public sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
	{
		private readonly XAttribute[] _attributes;

		internal XmlAttributeSet(XElement element)
		{
			Element = element;
			_attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray();
		}

		internal XElement Element { get; }

		/// <summary>The value of an attribute by local name in any namespace (android: first).</summary>
		public string Get(string name)
		{
			var a = Element.Attribute(LayoutBuilder.AndroidNs + name) ?? _attributes.FirstOrDefault(x => x.Name.LocalName == name);
			return a?.Value;
		}

		public bool Has(string name) => Get(name) != null;

		public int AttributeCount => _attributes.Length;
		public string GetAttributeName(int index) => _attributes[index].Name.LocalName;
		public string GetAttributeValue(int index) => _attributes[index].Value;

		public string GetAttributeValue(string namespaceURI, string name)
		{
			if (string.IsNullOrEmpty(namespaceURI))
				return Element.Attribute(name)?.Value ?? Get(name);
			return Element.Attribute(XName.Get(name, namespaceURI))?.Value;
		}

		internal static int? ResourceIdOf(string v)
		{
			if (v == null || !v.StartsWith("@", StringComparison.Ordinal) || !v.Contains('/'))
				return null;
			var slash = v.IndexOf('/');
			var kind = v.Substring(1, slash - 1).Replace("+", "");
			return ResourceTable.IdOf(kind, v.Substring(slash + 1));
		}
	}
}
