// Stand-in for Java.IO and Java.Util: files over System.IO, locales over CultureInfo.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Java.IO
{
	public interface ISerializable : Android.Runtime.IJavaObject { }

	public class File : Java.Lang.Object, ISerializable
	{
		private readonly string _path;

		public File(string pathname) { _path = pathname; }
		public string AbsolutePath => System.IO.Path.GetFullPath(_path);
		public string Name => System.IO.Path.GetFileName(_path.TrimEnd('/'));

		public override string ToString() => _path;
		/// <summary>
		/// Files are equal here when their full paths match, so "a" and its absolute form are
		/// equal, whereas Java compares the path strings as given.
		/// </summary>
		public override bool Equals(object obj) => obj is File f && f.AbsolutePath == AbsolutePath;
		public override int GetHashCode() => AbsolutePath.GetHashCode();
	}

	public class FileDescriptor : Java.Lang.Object
	{
		internal FileDescriptor(string path) { Path = path; }
		internal string Path { get; }
	}

	public class IOException : Java.Lang.Exception
	{
		public IOException(string message) : base(message) { }
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException(string message) : base(message) { }
	}
}

namespace Java.Util
{
	public sealed class Locale : Java.Lang.Object
	{
		private readonly CultureInfo _culture;

		public Locale(string language) : this(new CultureInfo(language)) { }
		public Locale(string language, string country) : this(new CultureInfo(language + "-" + country)) { }
		private Locale(CultureInfo culture) { _culture = culture; }

		public static Locale Default => new Locale(CultureInfo.CurrentCulture);
		public string DisplayName => _culture.DisplayName;
		public override string ToString() => _culture.Name.Replace('-', '_');
	}
}
