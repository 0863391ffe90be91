// Stand-in for Android.Media: Exif orientation read from JPEG files, a media player that plays nothing, the audio manager's plain state.
using System;
using System.IO;

namespace Android.Media
{
	public enum Orientation
	{
		Undefined = 0,
		Normal = 1,
		FlipHorizontal = 2,
		Rotate180 = 3,
		FlipVertical = 4,
		Transpose = 5,
		Rotate90 = 6,
		Transverse = 7,
		Rotate270 = 8,
	}

	/// <summary>Reads the orientation tag of a JPEG's Exif block.</summary>
	public class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";
		private readonly int _orientation;

		public ExifInterface(string filename) : this(File.ReadAllBytes(filename)) { }
		public ExifInterface(System.IO.Stream inputStream) : this(ReadAll(inputStream)) { }
		public ExifInterface(Java.IO.FileDescriptor fileDescriptor) : this(File.ReadAllBytes(fileDescriptor.Path)) { }

		private ExifInterface(byte[] data)
		{
			_orientation = ReadOrientation(data);
		}

		private static byte[] ReadAll(System.IO.Stream s)
		{
			var ms = new MemoryStream();
			s.CopyTo(ms);
			return ms.ToArray();
		}

		/// <summary>
		/// Any tag other than Orientation gives the default value in this stub, whereas Android
		/// returns the tag's stored value.
		/// </summary>
		public int GetAttributeInt(string tag, int defaultValue) => tag == TagOrientation && _orientation > 0 ? _orientation : defaultValue;


		private static int ReadOrientation(byte[] d)
		{
			// Only JPEG data is read, so any other data gives 0 and then the default value, while
			// Android's ExifInterface also reads other image formats.
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
				return 0;
			var i = 2;
			while (i + 4 < d.Length && d[i] == 0xFF)
			{
				var marker = d[i + 1];
				var len = d[i + 2] << 8 | d[i + 3];
				if (marker == 0xE1 && i + 10 < d.Length && d[i + 4] == 'E' && d[i + 5] == 'x' && d[i + 6] == 'i' && d[i + 7] == 'f')
				{
					var tiff = i + 10;
					var little = d[tiff] == 'I';
					int U16(int p) => little ? d[p] | d[p + 1] << 8 : d[p] << 8 | d[p + 1];
					int U32(int p) => little ? d[p] | d[p + 1] << 8 | d[p + 2] << 16 | d[p + 3] << 24 : d[p] << 24 | d[p + 1] << 16 | d[p + 2] << 8 | d[p + 3];
					var ifd = tiff + U32(tiff + 4);
					if (ifd + 2 > d.Length)
						return 0;
					var count = U16(ifd);
					for (var e = 0; e < count; e++)
					{
						var entry = ifd + 2 + e * 12;
						if (entry + 12 > d.Length)
							return 0;
						if (U16(entry) == 0x0112)
							return U16(entry + 8);
					}
					return 0;
				}
				if (marker == 0xDA)
					return 0;
				i += 2 + len;
			}
			return 0;
		}
	}

	public abstract class MediaDataSource : Java.Lang.Object, IDisposable
	{
		public abstract long Size { get; }
		public abstract int ReadAt(long position, byte[] buffer, int offset, int size);
		public abstract void Close();
	}

	/// <summary>Keeps its state (prepared, playing, looping); there is no sound on the stand-in device.</summary>
	public class MediaPlayer : Java.Lang.Object
	{
		public bool IsPlaying { get; private set; }
		public bool Looping { get; set; }
		public void SetDataSource(MediaDataSource dataSource) { }
		public void Prepare() { }
		public void Start() => IsPlaying = true;
		public void Stop() => IsPlaying = false;
		public void Reset() => IsPlaying = false;
		public void Release() => IsPlaying = false;
	}

	public class AudioManager : Java.Lang.Object
	{
		internal static readonly AudioManager Instance = new AudioManager();
	}
}
