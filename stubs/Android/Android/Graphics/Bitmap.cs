// Stand-in for Android.Graphics.Bitmap/BitmapFactory: sizes read from PNG/JPEG headers, the encoded bytes kept; a drawn bitmap is written as a blank PNG of its size.
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Android.Graphics
{
	public sealed class Bitmap : Java.Lang.Object, OS.IParcelable
	{
		private byte[] _encoded;
		private bool _drawn;

		private Bitmap(int width, int height, Config config, byte[] encoded)
		{
			Width = width;
			Height = height;
			_config = config;
			_encoded = encoded;
			Mutable = encoded == null;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
		public int Density { get; set; } = 420;
		private readonly Config _config;
		public Config GetConfig() => _config;
		public bool Mutable { get; }
		public bool IsRecycled { get; private set; }

		internal void Touch() => _drawn = true;

		public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, config, null);

		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => new Bitmap(width, height, source._config, x == 0 && y == 0 && width == source.Width && height == source.Height ? source._encoded : null);

		/// <summary>
		/// The matrix and filter are ignored, unlike Android, which transforms the pixels (a scale
		/// changes the result's size).
		/// </summary>
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter) => CreateBitmap(source, x, y, width, height);

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight, src._config, dstWidth == src.Width && dstHeight == src.Height ? src._encoded : null);

		/// <summary>
		/// isMutable is ignored: the copy is mutable only when the source kept no encoded bytes,
		/// unlike Android, which honors the flag.
		/// </summary>
		public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Width, Height, config, _encoded);

		/// <summary>
		/// Only flags the bitmap, unlike Android, which frees its pixels.
		/// </summary>
		public void Recycle() => IsRecycled = true;




		public int DescribeContents() => 0;
		public void WriteToParcel(OS.Parcel dest, OS.ParcelableWriteFlags flags) { }

		/// <summary>Writes the bitmap: the bytes it was decoded from when nothing was drawn on it, else a blank PNG of its size.</summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			// The format and quality are ignored: asking for JPEG still gives the original bytes
			// or a PNG, unlike Android, which encodes the pixels as requested.
			var bytes = !_drawn && _encoded != null ? _encoded : Png.Blank(Width, Height);
			stream.Write(bytes, 0, bytes.Length);
			return true;
		}

		public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) => Task.FromResult(Compress(format, quality, stream));

		internal static Bitmap Decode(byte[] data, BitmapFactory.Options options)
		{
			if (!ImageSize.TryRead(data, out var w, out var h))
				return null;
			// Any sample size divides the bounds as given, unlike Android, which rounds it down to
			// a power of two. For example, 3 divides a 900-pixel width to 300 here, while Android
			// would use 2 and give 450.
			var sample = Math.Max(1, options?.InSampleSize ?? 1);
			if (options != null)
			{
				options.OutWidth = w / sample;
				options.OutHeight = h / sample;
				options.OutMimeType = ImageSize.MimeOf(data);
				if (options.InJustDecodeBounds)
					return null;
			}
			return new Bitmap(w / sample, h / sample, Config.Argb8888, sample == 1 ? data : null);
		}

		public sealed class Config : Java.Lang.Object
		{
			public static readonly Config Argb8888 = new Config();
		}

		public sealed class CompressFormat : Java.Lang.Object
		{
			public static readonly CompressFormat Png = new CompressFormat();
			public static readonly CompressFormat Jpeg = new CompressFormat();
		}
	}

	public static class BitmapFactory
	{
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

		public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
		{
			var copy = new byte[length];
			Array.Copy(data, offset, copy, 0, length);
			return Bitmap.Decode(copy, opts);
		}

		public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length) => Task.FromResult(DecodeByteArray(data, offset, length));

		public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length, Options opts) => Task.FromResult(DecodeByteArray(data, offset, length, opts));

		public static Bitmap DecodeStream(Stream stream) => DecodeStream(stream, null, null);

		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			var ms = new MemoryStream();
			stream.CopyTo(ms);
			return Bitmap.Decode(ms.ToArray(), opts);
		}

		public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

		public static Bitmap DecodeFile(string pathName, Options opts) => File.Exists(pathName) ? Bitmap.Decode(File.ReadAllBytes(pathName), opts) : null;

		public static Task<Bitmap> DecodeFileAsync(string pathName) => Task.Run(() => DecodeFile(pathName));

		public static Task<Bitmap> DecodeFileAsync(string pathName, Options opts) => Task.Run(() => DecodeFile(pathName, opts));



		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; } = 1;
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
			public string OutMimeType { get; set; }
		}
	}

	/// <summary>Width and height from a PNG, JPEG, GIF or BMP header.</summary>
	internal static class ImageSize
	{
		public static string MimeOf(byte[] d)
		{
			if (d.Length > 8 && d[0] == 0x89 && d[1] == 'P') return "image/png";
			if (d.Length > 3 && d[0] == 0xFF && d[1] == 0xD8) return "image/jpeg";
			if (d.Length > 6 && d[0] == 'G' && d[1] == 'I') return "image/gif";
			if (d.Length > 2 && d[0] == 'B' && d[1] == 'M') return "image/bmp";
			return null;
		}

		public static bool TryRead(byte[] d, out int width, out int height)
		{
			width = height = 0;
			switch (MimeOf(d))
			{
				case "image/png":
					if (d.Length < 24) return false;
					width = Be32(d, 16);
					height = Be32(d, 20);
					return true;
				case "image/gif":
					width = d[6] | d[7] << 8;
					height = d[8] | d[9] << 8;
					return true;
				case "image/bmp":
					if (d.Length < 26) return false;
					width = BitConverter.ToInt32(d, 18);
					height = Math.Abs(BitConverter.ToInt32(d, 22));
					return true;
				case "image/jpeg":
					var i = 2;
					while (i + 9 < d.Length)
					{
						if (d[i] != 0xFF) return false;
						var marker = d[i + 1];
						var len = d[i + 2] << 8 | d[i + 3];
						if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
						{
							height = d[i + 5] << 8 | d[i + 6];
							width = d[i + 7] << 8 | d[i + 8];
							return true;
						}
						i += 2 + len;
					}
					return false;
				default:
					return false;
			}
		}

		private static int Be32(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
	}

	/// <summary>A transparent PNG of a given size.</summary>
	internal static class Png
	{
		public static byte[] Blank(int width, int height) => Encode(width, height, (x, y) => 0);

		/// <summary>An RGBA PNG of the pixels the function gives (0xAARRGGBB).</summary>
		public static byte[] Encode(int width, int height, Func<int, int, uint> argb)
		{
			width = Math.Max(1, width);
			height = Math.Max(1, height);
			var ms = new MemoryStream();
			ms.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new byte[13];
			Be32(ihdr, 0, width);
			Be32(ihdr, 4, height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(ms, "IHDR", ihdr);
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				var row = new byte[1 + width * 4];
				for (var y = 0; y < height; y++)
				{
					for (var x = 0; x < width; x++)
					{
						var c = argb(x, y);
						row[1 + x * 4] = (byte)(c >> 16);
						row[2 + x * 4] = (byte)(c >> 8);
						row[3 + x * 4] = (byte)c;
						row[4 + x * 4] = (byte)(c >> 24);
					}
					z.Write(row, 0, row.Length);
				}
			}
			Chunk(ms, "IDAT", raw.ToArray());
			Chunk(ms, "IEND", new byte[0]);
			return ms.ToArray();
		}

		private static void Chunk(Stream s, string type, byte[] data)
		{
			var len = new byte[4];
			Be32(len, 0, data.Length);
			s.Write(len, 0, 4);
			var body = new byte[4 + data.Length];
			for (var i = 0; i < 4; i++)
				body[i] = (byte)type[i];
			Array.Copy(data, 0, body, 4, data.Length);
			s.Write(body, 0, body.Length);
			var crc = new byte[4];
			Be32(crc, 0, (int)Crc(body));
			s.Write(crc, 0, 4);
		}

		private static uint Crc(byte[] data)
		{
			var c = 0xFFFFFFFFu;
			foreach (var b in data)
			{
				c ^= b;
				for (var k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
			}
			return c ^ 0xFFFFFFFFu;
		}

		private static void Be32(byte[] d, int i, int v)
		{
			d[i] = (byte)(v >> 24);
			d[i + 1] = (byte)(v >> 16);
			d[i + 2] = (byte)(v >> 8);
			d[i + 3] = (byte)v;
		}
	}
}
