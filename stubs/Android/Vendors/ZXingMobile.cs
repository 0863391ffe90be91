// Stand-in for ZXing.Mobile and the Android build of ZXing.Net's writer: the "camera" is a dialog where the host gives a picture file (BMP/PPM/PGM); ZXing.Net decodes it for real, and codes are written into Bitmaps.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using ZXing;
using ZXing.Common;

namespace ZXing.Mobile
{
	public class MobileBarcodeScanningOptions
	{
		public static MobileBarcodeScanningOptions Default => new MobileBarcodeScanningOptions();
		public bool? TryHarder { get; set; }
		public System.Collections.Generic.List<BarcodeFormat> PossibleFormats { get; set; } = new System.Collections.Generic.List<BarcodeFormat>();
	}

	public class MobileBarcodeScanner
	{
		public static void Initialize(Application app) { }

		public string TopText { get; set; }

		/// <summary>Shows the scan screen; completes with the decoded code, or null when cancelled.</summary>
		public Task<Result> Scan(Context context, MobileBarcodeScanningOptions options)
		{
			// ZXing.Net.Mobile opens a camera screen here; this stub shows a dialog that takes the
			// path of a picture file instead. Cancel and dismissing the dialog both complete the
			// task with null, as a cancelled scan does in the library.
			var done = new TaskCompletionSource<Result>();
			var path = new EditText(context) { Hint = "picture file to scan" };
			var dialog = new AlertDialog.Builder(context)
				.SetTitle(TopText ?? "Scan barcode")
				.SetMessage("Camera: give the path of a picture (BMP, PPM or PGM) showing the code.")
				.SetView(path)
				.SetPositiveButton("Scan", (s, e) => done.TrySetResult(Decode(path.Text, options)))
				.SetNegativeButton("Cancel", (s, e) => done.TrySetResult(null))
				.Create();
			dialog.CancelEvent += (s, e) => done.TrySetResult(null);
			dialog.Show();
			return done.Task;
		}

		internal static Result Decode(string file, MobileBarcodeScanningOptions options)
		{
			if (string.IsNullOrWhiteSpace(file) || !File.Exists(file.Trim()))
				return null;
			var source = PictureFile.Read(File.ReadAllBytes(file.Trim()));
			if (source == null)
				return null;
			var reader = new BarcodeReaderGeneric { AutoRotate = true, Options = new DecodingOptions { TryHarder = options?.TryHarder ?? true } };
			if (options?.PossibleFormats?.Count > 0)
				reader.Options.PossibleFormats = options.PossibleFormats;
			return reader.Decode(source);
		}
	}

	/// <summary>Pixels of an uncompressed BMP (24/32-bit) or a binary PPM/PGM.</summary>
	internal static class PictureFile
	{
		public static LuminanceSource Read(byte[] d)
		{
			if (d.Length > 54 && d[0] == 'B' && d[1] == 'M')
			{
				var offset = BitConverter.ToInt32(d, 10);
				var w = BitConverter.ToInt32(d, 18);
				var h = BitConverter.ToInt32(d, 22);
				var bpp = BitConverter.ToInt16(d, 28);
				if (BitConverter.ToInt32(d, 30) != 0 && BitConverter.ToInt32(d, 30) != 3 || (bpp != 24 && bpp != 32))
					return null;
				var bottomUp = h > 0;
				h = Math.Abs(h);
				var bytesPer = bpp / 8;
				var stride = (w * bytesPer + 3) & ~3;
				var rgb = new byte[w * h * 3];
				for (var y = 0; y < h; y++)
				{
					var row = offset + (bottomUp ? h - 1 - y : y) * stride;
					for (var x = 0; x < w; x++)
					{
						var p = row + x * bytesPer;
						var o = (y * w + x) * 3;
						rgb[o] = d[p + 2];
						rgb[o + 1] = d[p + 1];
						rgb[o + 2] = d[p];
					}
				}
				return new RGBLuminanceSource(rgb, w, h, RGBLuminanceSource.BitmapFormat.RGB24);
			}
			if (d.Length > 2 && d[0] == 'P' && (d[1] == '5' || d[1] == '6'))
			{
				var pos = 2;
				var fields = new int[3];
				for (var f = 0; f < 3; f++)
				{
					while (char.IsWhiteSpace((char)d[pos]) || d[pos] == '#')
					{
						if (d[pos] == '#')
							while (d[pos] != '\n') pos++;
						pos++;
					}
					var start = pos;
					while (char.IsDigit((char)d[pos])) pos++;
					fields[f] = int.Parse(System.Text.Encoding.ASCII.GetString(d, start, pos - start));
				}
				pos++;
				var w = fields[0];
				var h = fields[1];
				var pixels = new byte[d.Length - pos];
				Array.Copy(d, pos, pixels, 0, pixels.Length);
				return d[1] == '5'
					? new RGBLuminanceSource(pixels, w, h, RGBLuminanceSource.BitmapFormat.Gray8)
					: new RGBLuminanceSource(pixels, w, h, RGBLuminanceSource.BitmapFormat.RGB24);
			}
			return null;
		}
	}
}

namespace ZXing
{
	/// <summary>The Android build's writer: draws the code into a Bitmap (black modules on white).</summary>
	public class BarcodeWriter : BarcodeWriter<global::Android.Graphics.Bitmap>
	{
		public BarcodeWriter()
		{
			Renderer = new BitmapRenderer();
		}

		private sealed class BitmapRenderer : Rendering.IBarcodeRenderer<global::Android.Graphics.Bitmap>
		{
			public global::Android.Graphics.Bitmap Render(Common.BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

			public global::Android.Graphics.Bitmap Render(Common.BitMatrix matrix, BarcodeFormat format, string content, Common.EncodingOptions options)
			{
				// The options argument is ignored and modules are always black on white, unlike
				// ZXing.Net's Android BitmapRenderer, which has settable foreground and background
				// colours.
				var png = global::Android.Graphics.Png.Encode(matrix.Width, matrix.Height, (x, y) => matrix[x, y] ? 0xff000000u : 0xffffffffu);
				return global::Android.Graphics.BitmapFactory.DecodeByteArray(png, 0, png.Length);
			}
		}
	}
}
