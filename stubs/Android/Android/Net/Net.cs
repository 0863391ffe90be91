// Stand-in for Android.Net: Uri over System.Uri-style parsing, and a connectivity manager that reports the network up.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Net
{
	public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable, Java.Lang.IComparable
	{
		/// <summary>content: uris handed out for files (FileProvider), to the file paths they stand for.</summary>
		internal static readonly Dictionary<string, string> ContentPaths = new Dictionary<string, string>();

		public static Uri Parse(string uriString) => new StringUri(uriString);

		public static string Encode(string s) => s == null ? null : System.Uri.EscapeDataString(s);

		public static Uri FromFile(Java.IO.File file) => new StringUri("file://" + file.AbsolutePath);

		public static Uri FromParts(string scheme, string ssp, string fragment) => new StringUri(scheme + ":" + ssp + (fragment != null ? "#" + fragment : ""));

		public abstract string Scheme { get; }
		public abstract string Path { get; }
		public abstract string Query { get; }
		public abstract string Fragment { get; }
		public abstract string Authority { get; }
		public string LastPathSegment => PathSegments.LastOrDefault();
		public IList<string> PathSegments => (Path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(System.Uri.UnescapeDataString).ToList();

		/// <summary>
		/// This stub answers for any uri, while Android throws UnsupportedOperationException for an
		/// opaque one such as mailto:x?a=b.
		/// </summary>
		public string GetQueryParameter(string key)
		{
			foreach (var pair in (Query ?? "").Split('&'))
			{
				var i = pair.IndexOf('=');
				var k = System.Uri.UnescapeDataString(i < 0 ? pair : pair.Substring(0, i));
				if (k == key)
					return i < 0 ? "" : System.Uri.UnescapeDataString(pair.Substring(i + 1).Replace('+', ' '));
			}
			return null;
		}

		public Builder BuildUpon() => new Builder(ToString());

		public int CompareTo(Java.Lang.Object other) => string.CompareOrdinal(ToString(), other?.ToString());
		public int DescribeContents() => 0;
		public void WriteToParcel(Android.OS.Parcel dest, Android.OS.ParcelableWriteFlags flags) => dest.WriteString(ToString());
		public override bool Equals(object obj) => obj is Uri u && u.ToString() == ToString();
		public override int GetHashCode() => ToString().GetHashCode();

		private sealed class StringUri : Uri
		{
			private readonly string _value;

			/// <summary>
			/// This stub turns a null string into an empty uri, whereas Android's Uri.parse throws
			/// NullPointerException.
			/// </summary>
			public StringUri(string value) { _value = value ?? ""; }

			private string Rest => _value.IndexOf(':') is int i && i > 0 ? _value.Substring(i + 1) : _value;
			private string Hier => Rest.Split('#')[0];
			private string AuthorityAndPath => Hier.StartsWith("//") ? Hier.Substring(2).Split('?')[0] : null;

			public override string Scheme => _value.IndexOf(':') is int i && i > 0 && !_value.Substring(0, i).Contains('/') ? _value.Substring(0, i) : null;
			public override string Authority => AuthorityAndPath?.Split('/')[0];
			public override string Path
			{
				get
				{
					var ap = AuthorityAndPath;
					if (ap != null)
						return ap.IndexOf('/') is int i && i >= 0 ? System.Uri.UnescapeDataString(ap.Substring(i)) : "";
					return Scheme == null ? _value.Split('?')[0] : null;
				}
			}
			public override string Query => Hier.IndexOf('?') is int i && i >= 0 ? Hier.Substring(i + 1) : null;
			public override string Fragment => Rest.IndexOf('#') is int i && i >= 0 ? Rest.Substring(i + 1) : null;
			public override string ToString() => _value;
		}

		public sealed class Builder : Java.Lang.Object
		{
			private string _scheme, _authority, _path = "", _fragment;
			private readonly List<string> _query = new List<string>();

			internal Builder(string uri)
			{
				var u = Parse(uri);
				_scheme = u.Scheme;
				_authority = u.Authority;
				_path = u.Path ?? "";
				if (u.Query != null)
					_query.AddRange(u.Query.Split('&'));
				_fragment = u.Fragment;
			}

			public Builder AppendQueryParameter(string key, string value) { _query.Add(System.Uri.EscapeDataString(key) + "=" + System.Uri.EscapeDataString(value ?? "")); return this; }

			public Uri Build() => Parse((_scheme != null ? _scheme + ":" : "") + (_authority != null ? "//" + _authority : "") + _path + (_query.Count > 0 ? "?" + string.Join("&", _query) : "") + (_fragment != null ? "#" + _fragment : ""));

			public override string ToString() => Build().ToString();
		}
	}

	/// <summary>The stand-in device is always online (the app's own HTTP calls decide the rest).</summary>
	public class ConnectivityManager : Java.Lang.Object
	{
		internal static readonly ConnectivityManager Instance = new ConnectivityManager();
		public NetworkInfo ActiveNetworkInfo { get; } = new NetworkInfo();
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnected => true;
	}
}
