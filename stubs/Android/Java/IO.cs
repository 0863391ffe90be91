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
		public File(string parent, string child) { _path = System.IO.Path.Combine(parent ?? "", child); }
		public File(File parent, string child) : this(parent?.AbsolutePath, child) { }

		public string Path => _path;
		public string AbsolutePath => System.IO.Path.GetFullPath(_path);
		public string Name => System.IO.Path.GetFileName(_path.TrimEnd('/'));
		public string Parent => System.IO.Path.GetDirectoryName(AbsolutePath);
		public bool IsDirectory => Directory.Exists(_path);
		public bool IsFile => System.IO.File.Exists(_path);
		public bool Exists() => IsFile || IsDirectory;
		public bool CanWrite() => Exists();
		public long Length() => IsFile ? new FileInfo(_path).Length : 0;

		public bool Mkdirs()
		{
			if (IsDirectory)
				return false;
			Directory.CreateDirectory(_path);
			return true;
		}


		public bool CreateNewFile()
		{
			if (Exists())
				return false;
			System.IO.File.WriteAllBytes(_path, new byte[0]);
			return true;
		}

		public bool Delete()
		{
			if (IsFile)
				System.IO.File.Delete(_path);
			else if (IsDirectory)
				Directory.Delete(_path);
			else
				return false;
			return true;
		}

		public bool RenameTo(File dest)
		{
			if (!IsFile)
				return false;
			System.IO.File.Move(_path, dest._path);
			return true;
		}


		public string[] List() => IsDirectory ? Directory.GetFileSystemEntries(_path).Select(System.IO.Path.GetFileName).ToArray() : null;

		public static File CreateTempFile(string prefix, string suffix, File directory)
		{
			var dir = directory?.AbsolutePath ?? System.IO.Path.GetTempPath();
			Directory.CreateDirectory(dir);
			var path = System.IO.Path.Combine(dir, prefix + Guid.NewGuid().ToString("N").Substring(0, 12) + (suffix ?? ".tmp"));
			System.IO.File.WriteAllBytes(path, new byte[0]);
			return new File(path);
		}

		public override string ToString() => _path;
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
		public IOException() { }
		public IOException(string message) : base(message) { }
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException() { }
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
