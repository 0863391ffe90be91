// Stand-in for the Android resource system: ids of the apps' generated Resource classes matched by name to the XML resources shipped in Resources/<assembly>/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Graphics.Drawables;

namespace Android.StandIn
{
	/// <summary>
	/// Resource ids are the constants of every loaded assembly's <c>Resource</c> class (nested classes Id, Layout, String...),
	/// matched by name. Files: &lt;app dir&gt;/Resources/&lt;AssemblyName&gt;/{layout,menu,values}/*.xml, the app's first.
	/// </summary>
	public static class ResourceTable
	{
		private static readonly object Gate = new object();
		private static Dictionary<string, Dictionary<int, HashSet<string>>> _names;
		private static Dictionary<string, Dictionary<string, int>> _ids;
		private static List<string> _folders;
		private static Dictionary<string, string> _values;
		private static int _nextId = 0x7f300000;
		private static readonly HashSet<Assembly> Scanned = new HashSet<Assembly>();

		static ResourceTable()
		{
			AppDomain.CurrentDomain.AssemblyLoad += (s, e) =>
			{
				lock (Gate)
					if (_names != null)
						Scan(e.LoadedAssembly);
			};
		}

		public static void Reset()
		{
			lock (Gate)
			{
				_names = null;
				_ids = null;
				_folders = null;
				_values = null;
				Scanned.Clear();
			}
		}

		private static void EnsureLoaded()
		{
			if (_names != null)
				return;
			_names = new Dictionary<string, Dictionary<int, HashSet<string>>>();
			_ids = new Dictionary<string, Dictionary<string, int>>();
			if (Device.AppAssembly != null)
				Scan(Device.AppAssembly);
			Scan(typeof(ResourceTable).Assembly);
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
				Scan(a);
		}

		private static void Scan(Assembly a)
		{
			if (!Scanned.Add(a) || a.IsDynamic)
				return;
			foreach (var t in Device.SafeTypes(a))
			{
				if (t.Name != "Resource" || t.IsNested)
					continue;
				foreach (var kind in t.GetNestedTypes())
				{
					var k = Kind(kind.Name);
					foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
						if (f.FieldType == typeof(int))
							Register(k, f.Name, (int)f.GetValue(null));
				}
			}
		}

		private static string Kind(string nestedName)
		{
			var k = nestedName.ToLowerInvariant();
			switch (k)
			{
				case "attribute": return "attr";
				case "dimension": return "dimen";
				case "animation": return "anim";
				case "boolean": return "bool";
				default: return k;
			}
		}

		private static void Register(string kind, string name, int value)
		{
			if (!_names.TryGetValue(kind, out var byValue))
				_names[kind] = byValue = new Dictionary<int, HashSet<string>>();
			if (!byValue.TryGetValue(value, out var set))
				byValue[value] = set = new HashSet<string>();
			set.Add(name);
			if (!_ids.TryGetValue(kind, out var byName))
				_ids[kind] = byName = new Dictionary<string, int>();
			if (!byName.ContainsKey(name))
				byName[name] = value;
		}

		/// <summary>Every name the value stands for (several Resource classes can give one value).</summary>
		public static IReadOnlyCollection<string> NamesOf(string kind, int value)
		{
			lock (Gate)
			{
				EnsureLoaded();
				return _names.TryGetValue(kind, out var byValue) && byValue.TryGetValue(value, out var set) ? set : (IReadOnlyCollection<string>)Array.Empty<string>();
			}
		}

		public static string NameOf(string kind, int value) => NamesOf(kind, value).FirstOrDefault();

		/// <summary>The id for a name; names with no constant (a layout's new @+id) get one made up, kept for the run.</summary>
		public static int IdOf(string kind, string name)
		{
			lock (Gate)
			{
				EnsureLoaded();
				if (_ids.TryGetValue(kind, out var byName) && byName.TryGetValue(name, out var id))
					return id;
				id = _nextId++;
				Register(kind, name, id);
				return id;
			}
		}

		// ---- files ----

		private static List<string> Folders
		{
			get
			{
				if (_folders != null)
					return _folders;
				var list = new List<string>();
				foreach (var dir in new[] { Device.AppDirectory, AppContext.BaseDirectory }.Where(d => d != null).Distinct())
				{
					var res = Path.Combine(dir, "Resources");
					if (!Directory.Exists(res))
						continue;
					var app = Device.AppAssembly?.GetName().Name;
					if (app != null && Directory.Exists(Path.Combine(res, app)))
						list.Add(Path.Combine(res, app));
					list.AddRange(Directory.GetDirectories(res).Where(d => !list.Contains(d)));
				}
				return _folders = list;
			}
		}

		/// <summary>The file Resources/*/&lt;type&gt;/&lt;name&gt;.xml for a resource id, or null.</summary>
		public static string FindFile(string type, int id, out string name)
		{
			var names = NamesOf(type, id);
			name = names.FirstOrDefault();
			foreach (var folder in Folders)
				foreach (var n in names)
				{
					var path = Path.Combine(folder, type, n + ".xml");
					if (File.Exists(path))
					{
						name = n;
						return path;
					}
				}
			return null;
		}

		/// <summary>A value from values/*.xml: "string/name", "color/name", "dimen/name", "integer/name", "bool/name".</summary>
		public static string Value(string kind, string name)
		{
			lock (Gate)
			{
				if (_values == null)
				{
					_values = new Dictionary<string, string>();
					foreach (var folder in Folders.AsEnumerable().Reverse())
					{
						var values = Path.Combine(folder, "values");
						if (!Directory.Exists(values))
							continue;
						foreach (var file in Directory.GetFiles(values, "*.xml"))
							foreach (var e in XDocument.Load(file).Root.Elements())
							{
								var n = (string)e.Attribute("name");
								if (n == null)
									continue;
								var k = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
								_values[k + "/" + n] = k == "string-array" ? string.Join("\n", e.Elements("item").Select(i => Unescape(i.Value))) : Unescape(e.Value);
							}
					}
				}
				return _values.TryGetValue(kind + "/" + name, out var v) ? v : null;
			}
		}

		/// <summary>The android:label of the application in the app's AndroidManifest.xml ("@string/x" resolved), or null.</summary>
		public static string ApplicationLabel
		{
			get
			{
				var label = (string)Manifest?.Element("application")?.Attribute(XName.Get("label", AndroidNamespace));
				return label != null && label.StartsWith("@string/", StringComparison.Ordinal) ? Value("string", label.Substring(8)) : label;
			}
		}

		/// <summary>An android: attribute of the app's AndroidManifest.xml root (versionName, versionCode), or null.</summary>
		public static string ManifestAttribute(string name) => (string)Manifest?.Attribute(XName.Get(name, AndroidNamespace));

		private const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

		private static XElement Manifest => Folders.Select(f => Path.Combine(f, "AndroidManifest.xml")).Where(File.Exists).Select(f => XDocument.Load(f).Root).FirstOrDefault();

		private static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Trim('"');

		public static Drawable Drawable(int id) => new BlankDrawable(NameOf("drawable", id) ?? NameOf("mipmap", id));
	}

	/// <summary>A drawable resource: the stand-in draws nothing, so it only keeps its name.</summary>
	public sealed class BlankDrawable : ColorDrawable
	{
		public BlankDrawable(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}
