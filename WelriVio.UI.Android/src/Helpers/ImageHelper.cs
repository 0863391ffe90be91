/*
 * Loads, shrinks, rotates and JPEG-compresses images addressed by an Android content or file URI,
 * and also builds app icons, tinted and rounded drawables and display-sized bitmaps.
 * CompactImageIfRequiredAsync runs compaction on a worker thread: IsManipulationRequired checks
 * byte size, pixel bounds and EXIF orientation, and if none calls for a change the original bytes
 * are copied unchanged. Otherwise LoadBitmap decodes a subsampled bitmap, ShrinkImage scales it to
 * fit, RotateImage applies the EXIF orientation and CompressImage picks the first quality that
 * fits MaxBytes. Each step that replaces a bitmap recycles the old one through DisposeBitmap, so
 * only the reference passed by ref stays valid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using AndroidX.VectorDrawable.Graphics.Drawable;
using WelriVio.UI.Services;
using Java.IO;
using Android.Util;
using Orientation = Android.Media.Orientation;

namespace WelriVio.UI.Helpers
{
	public static class ImageHelper
	{
		/// <summary>
		/// Runs the synchronous compaction on the thread pool because it does stream I/O and bitmap
		/// decoding; the result is null when decoding fails or the picked file is not flagged as an
		/// image.
		/// </summary>
		public static async Task<byte[]> CompactImageIfRequiredAsync(Android.Net.Uri uri, ImageOptions options, PickedFile image = null)
		{
			return await Task.Run(() =>
			{
				return CompactImageIfRequired(uri, options, image);
			});
		}

		private static byte[] CompactImageIfRequired(Android.Net.Uri uri, ImageOptions options, PickedFile image)
		{
			Bitmap bitmap;
			//Check if manipulation is required. if not then just return original image.
			var isManipulationRequired = IsManipulationRequired(uri, options);
			// With no limit exceeded and a normal orientation the stored bytes are returned as
			// they are, not re-encoded; this path does not look at image.IsImage.
			if (!isManipulationRequired)
			{
				using (var input = Android.App.Application.Context.ContentResolver.OpenInputStream(uri))
				using (var memStream = new MemoryStream())
				{
					input.CopyTo(memStream);
					return memStream.ToArray();
				}
			}

			//Image MaxDimension is even smaller than we need -> downscale for memory optimization
			bitmap = LoadBitmap(uri, options?.MaxDimension ?? int.MaxValue);
			// A failed decode, or a picked file not flagged as an image, ends with a null result.
			if (bitmap == null || (image != null && !image.IsImage))
				return null;

			// The bitmap travels by ref through each step, so the finally block recycles whichever
			// bitmap is current, including the final rotated one, after CompressImage has copied
			// its bytes out.
			try
			{
				//Check if need to shrink or not
				if (options != null && options.MaxDimension > 0)
					ShrinkImage(ref bitmap, options.MaxDimension, options.MaxDimension);

				//Handle orientation
				var orientation = GetOrientation(uri);
				// Rotation runs after shrinking so the transform works on the smaller bitmap;
				// because MaxDimension bounds both axes, a 90-degree turn still fits the limit.
				RotateImage(ref bitmap, orientation);
				//Compact
				return CompressImage(bitmap, options?.MaxBytes ?? 0, options?.CompressionRates);
			}
			finally
			{
				DisposeBitmap(ref bitmap);
			}
		}

		/// <summary>
		/// Returns true as soon as one check fails, in this order: file length on disk, provider
		/// _size column, decoded bounds, EXIF orientation. Null options skip the first three, so
		/// only orientation decides.
		/// </summary>
		private static bool IsManipulationRequired(Android.Net.Uri uri, ImageOptions imgOptions)
		{
			if (imgOptions != null)
			{
				//Check MaxBytes
				if (imgOptions.MaxBytes > 0)
				{
					ICursor cursor;
					//Check if file is within our limits
					if (uri.Scheme == "file")
					{
						// For file URIs the length on disk is compared; if it fits, the provider
						// query below still runs.
						FileInfo fileInfo = new FileInfo(uri.Path);
						if (fileInfo.Exists && fileInfo.Length > imgOptions.MaxBytes)
							return true;
					}

					//Check if the image stream length is within limits
					cursor = Android.App.Application.Context.ContentResolver.Query(uri, new[] { "_size" }, null, null, null);
					if (cursor != null)
					{
						// Providers without a _size column give index -1 and the check is skipped;
						// a 3,000,000-byte image with MaxBytes 1,000,000 returns true here.
						var sizeIndex = cursor.GetColumnIndex("_size");
						if (cursor.MoveToFirst() && sizeIndex >= 0 && cursor.GetLong(sizeIndex) > imgOptions.MaxBytes)
							return true;
					}
				}

				//Check MaxDimension
				if (imgOptions.MaxDimension > 0)
				{
					BitmapFactory.Options opt = new BitmapFactory.Options();
					// InJustDecodeBounds makes DecodeStream fill only OutWidth and OutHeight
					// without allocating pixels.
					opt.InJustDecodeBounds = true;
					using (var input = Android.App.Application.Context.ContentResolver.OpenInputStream(uri))
						BitmapFactory.DecodeStream(input, null, opt);
					if (opt.OutWidth > imgOptions.MaxDimension || opt.OutHeight > imgOptions.MaxDimension)
						return true;
				}
			}

			//Check Orientation
			var orientation = GetOrientation(uri);
			// Undefined, which is also what missing EXIF data maps to, and Normal need no
			// transform; any other tag forces the slow path even when size limits are met.
			if (orientation != Orientation.Normal && orientation != Orientation.Undefined)
				return true;

			//MaxBytes, MaxDimension and Orientation are within limits, manipulation is not required
			return false;
		}

		/// <summary>
		/// Finds which activity would open the file through the app's FileProvider authority and
		/// renders that activity's icon into an ARGB bitmap at the icon's intrinsic size; returns
		/// null when no activity handles the MIME type.
		/// </summary>
		public static Bitmap GetIconForDefaultApplication(string filePath)
		{
			Java.IO.File file = new Java.IO.File(filePath);
			var fileUri = FileProvider.GetUriForFile(Application.Context, Application.Context.PackageName + ".fileprovider", file);
			Intent intent = new Intent();
			intent.SetAction(Intent.ActionView);
			intent.SetDataAndType(fileUri, FileService.GetMimeType(fileUri.LastPathSegment));
			intent.AddFlags(ActivityFlags.GrantReadUriPermission);
			var pm = Application.Context.PackageManager;
			var resolveInfo = pm.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
			if (resolveInfo.Count > 0)
			{
				// Only the first matching activity's icon is used.
				var drawable = resolveInfo[0].LoadIcon(pm);
				Bitmap bitmap = Bitmap.CreateBitmap(drawable.IntrinsicWidth, drawable.IntrinsicHeight, Bitmap.Config.Argb8888);
				Canvas canvas = new Canvas(bitmap);
				drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
				drawable.Draw(canvas);
				return bitmap;
			}
			return null;
		}

		/// <summary>
		/// Decodes the URI twice, first bounds only and then pixels, with InSampleSize set to the
		/// integer ratio of the longer side to maxDimension. The decoded bitmap can still exceed
		/// maxDimension, which is why ShrinkImage runs afterwards; a maxDimension of 0 skips the
		/// bounds pass.
		/// </summary>
		private static Bitmap LoadBitmap(Android.Net.Uri uri, int maxDimension)
		{
			BitmapFactory.Options opt = new BitmapFactory.Options();
			int inSampleSize = 1;//This value describes how much the original image will be downscaled on each axis (2 means 0.5 on each axis)

			//Check if down sampling is required
			if (maxDimension > 0)
			{
				opt.InJustDecodeBounds = true;
				using (var input = Android.App.Application.Context.ContentResolver.OpenInputStream(uri))
					BitmapFactory.DecodeStream(input, null, opt);

				//Down sampling is required
				if (opt.OutWidth > maxDimension || opt.OutHeight > maxDimension)
				{
					// For 4000x3000 and maxDimension 1500 the width is longer, so 4000 / 1500
					// gives a sample size of 2.
					inSampleSize = opt.OutHeight > opt.OutWidth ? (opt.OutHeight / maxDimension) : (opt.OutWidth / maxDimension);
				}
			}

			//Load the image with new options
			opt.InSampleSize = inSampleSize;
			opt.InJustDecodeBounds = false;
			using (var input = Android.App.Application.Context.ContentResolver.OpenInputStream(uri))
				return BitmapFactory.DecodeStream(input, null, opt);
		}

		/// <summary>
		/// Missing EXIF data or tag gives 0, which casts to Orientation.Undefined.
		/// </summary>
		private static Orientation GetOrientation(Android.Net.Uri uri)
		{
			ExifInterface exifData = GetExifData(uri);
			return (Orientation)(exifData?.GetAttributeInt(ExifInterface.TagOrientation, 0) ?? 0);
		}

		/// <summary>
		/// Tries EXIF sources in turn and keeps the first that works: on API 24 and up a file
		/// descriptor or stream from the content resolver, on older versions the _data path column,
		/// then the path of a file URI, then a MediaStore lookup by document id. Any exception
		/// yields null.
		/// </summary>
		private static ExifInterface GetExifData(Android.Net.Uri uri)
		{
			try
			{
				//First try to read EXIF data from content resolver
				ExifInterface exif = null;
				// The ExifInterface constructors taking a FileDescriptor or Stream exist only from
				// API 24, so older versions need a file path.
				if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N)
				{
					var parcelFileDescriptor = Android.App.Application.Context.ContentResolver.OpenFileDescriptor(uri, "r");
					var fileDescriptor = parcelFileDescriptor?.FileDescriptor;
					if (fileDescriptor != null)
					{
						exif = new ExifInterface(fileDescriptor);
					}
					else
					{
						//If content resolver fails try to decode EXIF data from stream
						using (var input = Android.App.Application.Context.ContentResolver.OpenInputStream(uri))
							exif = new ExifInterface(input);
					}
				}
				else
				{
					var cursor = Android.App.Application.Context.ContentResolver.Query(uri, new[] { "_data" }, null, null, null);
					if (cursor != null)
					{
						if (cursor.MoveToFirst() && cursor.GetColumnIndex("_data") >= 0)
						{
							var path = cursor.GetString(cursor.GetColumnIndex("_data"));
							if (path != null)
								exif = new ExifInterface(path);
						}
						cursor.Close();
					}
				}

				//If content resolver fail try to read EXIF data from file system
				if (exif == null && uri.Scheme == "file")
					exif = new ExifInterface(uri.Path);

				//Sometimes gallery is broken and returns this format -> "content://media/external/images/media/image:4585418"
				if (exif == null)
				{
					try
					{
						// Takes the part after the colon of the document id, so "image:42" gives
						// "42", and looks that row up in external images; a non-document URI or an
						// id without a colon throws and is caught below.
						var id = DocumentsContract.GetDocumentId(uri).Split(':')[1];

						string[] column = { "_data" };
						string where = "_id=?";
						var cursor = Android.App.Application.Context.ContentResolver.Query(MediaStore.Images.Media.ExternalContentUri, column, where, new[] { id }, null);
						if (cursor != null)
						{
							int columnIndex = cursor.GetColumnIndex(column[0]);
							if (cursor.MoveToFirst())
							{
								var s = cursor.GetString(columnIndex);
								if (s != null)
									exif = new ExifInterface(s);
							}

							cursor.Close();
						}
					}
					catch
					{
						exif = null;
					}
				}

				return exif;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Overload used by the file-path display loader; a null EXIF leaves the bitmap untouched.
		/// </summary>
		private static void RotateImage(ref Bitmap bitmap, ExifInterface exif)
		{
			if (exif != null)
			{
				var orientation = exif.GetAttributeInt(ExifInterface.TagOrientation, 0);
				RotateImage(ref bitmap, (Orientation)orientation);
			}
		}

		/// <summary>
		/// Builds a matrix for each EXIF orientation tag and replaces the bitmap with a transformed
		/// copy, recycling the source; Normal, Undefined and unknown values return without
		/// allocating.
		/// </summary>
		private static void RotateImage(ref Bitmap bitmap, Orientation orientation)
		{
			Matrix matrix = new Matrix();
			switch (orientation)
			{
				case Orientation.FlipHorizontal:
					matrix.SetScale(-1, 1);
					break;
				case Orientation.Rotate180:
					matrix.SetRotate(180);
					break;
				case Orientation.FlipVertical:
					matrix.SetRotate(180);
					matrix.PostScale(-1, 1);
					break;
				case Orientation.Transpose:
					matrix.SetRotate(90);
					matrix.PostScale(-1, 1);
					break;
				case Orientation.Rotate90:
					matrix.SetRotate(90);
					break;
				case Orientation.Transverse:
					matrix.SetRotate(-90);
					matrix.PostScale(-1, 1);
					break;
				case Orientation.Rotate270:
					matrix.SetRotate(-90);
					break;
				default:
					return;
			}

			// The filter flag smooths the transformed pixels; for the 90 and 270 degree cases
			// width and height swap in the new bitmap.
			var newBitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
			DisposeBitmap(ref bitmap);
			bitmap = newBitmap;
		}

		/// <summary>
		/// Fits the bitmap inside maxWidth by maxHeight, keeping aspect ratio and never enlarging.
		/// Width is clamped first, then the scaled height is rechecked: 4000x3000 into 1000x1000
		/// becomes 1000x750 in the first step, while 3000x4000 becomes 1000x1333 and then 750x1000
		/// in the second.
		/// </summary>
		private static void ShrinkImage(ref Bitmap bitmap, int maxWidth, int maxHeight)
		{
			//Check if image is too big for requested dimensions
			if (maxWidth >= bitmap.Width && maxHeight >= bitmap.Height)
				return;

			//Calculate new width and height
			int newHeight = bitmap.Height;
			int newWidth = bitmap.Width;
			if (newWidth > maxWidth)
			{
				newWidth = maxWidth;
				newHeight = (int)(newHeight * ((double)maxWidth / bitmap.Width));
			}
			if (newHeight > maxHeight)
			{
				newWidth = (int)(newWidth * ((double)maxHeight / newHeight));
				newHeight = maxHeight;
			}

			//Scale bitmap down
			var newBitmap = Bitmap.CreateScaledBitmap(bitmap, newWidth, newHeight, false);
			DisposeBitmap(ref bitmap);

			//Set return bitmap
			bitmap = newBitmap;
		}

		/// <summary>
		/// Tries each quality in list order, each rate a fraction scaled to 0 to 100, and returns
		/// the first JPEG at or under maxBytes; if none fits, the last rate's output is returned
		/// anyway. With rates 0.9, 0.7, 0.5 and maxBytes 200000, outputs of 350000, 240000 and
		/// 210000 bytes return the 210000-byte one. No limit, a null list or an empty list all fall
		/// through to quality 100.
		/// </summary>
		private static byte[] CompressImage(Bitmap bitmap, int maxBytes, IReadOnlyList<float> compressionRates)
		{
			//Try to compress data
			if (maxBytes > 0 && compressionRates != null)
			{
				using (MemoryStream mem = new MemoryStream())
				{
					//Try out all compression rates until you get below maximum bytes
					for (int i = 0; i < compressionRates.Count; i++)
					{
						// Clears the previous attempt so each length measures a single encoding.
						mem.SetLength(0);
						bitmap.Compress(Bitmap.CompressFormat.Jpeg, (int)(compressionRates[i] * 100), mem);
						if (mem.Length <= maxBytes || i == (compressionRates.Count - 1)) //break at first compression level which is below MaxBytes or last iteration
							return mem.ToArray();
					}
				}
			}

			//Max data is not set or compression rate array is null return uncompressed data
			using (MemoryStream mem = new MemoryStream())
			{
				bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, mem);
				return mem.ToArray();
			}
		}

		/// <summary>
		/// Tries ContextCompat first and falls back to VectorDrawableCompat when that throws or
		/// returns null; returns false with a null drawable when both give nothing.
		/// </summary>
		public static bool TryGetDrawable(out Drawable drawable, Context context, int resId)
		{
			try
			{
				drawable = ContextCompat.GetDrawable(context, resId);
			}
			catch (Java.Lang.Exception ex)
			{
				drawable = null;
			}
			catch (Exception ex)
			{
				drawable = null;
			}

			if (drawable == null)
			{
				try
				{
					drawable = VectorDrawableCompat.Create(context.Resources, resId, context.Theme);
				}
				catch (Java.Lang.Exception)
				{
					drawable = null;
				}
			}

			return drawable != null;
		}

		public static void ApplyColorFilter(this Drawable drawable, ColorStateList colorStateList)
		{
			// Only the default color of the list is used; state-specific colors play no part.
			var color = new Android.Graphics.Color(colorStateList.DefaultColor);
			drawable.ApplyColorFilter(color);
		}
		
		public static void ApplyColorFilter(this Drawable drawable, Android.Graphics.Color tintColor)
		{
			// From API 21 the drawable is tinted through DrawableCompat; older versions mutate it
			// first so the SrcIn filter does not alter other drawables sharing its constant state.
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
				DrawableCompat.SetTint(drawable, tintColor);
			else
				drawable.Mutate().SetColorFilter(tintColor, PorterDuff.Mode.SrcIn);
		}

		/// <summary>
		/// Dispatches on the runtime type of Data: byte array, file path string, local file info
		/// path, or an in-memory Bitmap; null Data or any other type gives null.
		/// </summary>
		public static async Task<Bitmap> LoadScaledDownBitmapForDisplayAsync(PickedFile pickedFile, int reqWidth, int reqHeight)
		{
			if (pickedFile == null)
				return null;

			if (pickedFile.Data != null)
			{
				var d = pickedFile.Data as byte[];
				if (d != null)
					return await LoadScaledDownBitmapForDisplayAsync(d, reqWidth, reqHeight);
			}

			var s = pickedFile.Data as string;
			if (s != null)
				return await LoadScaledDownBitmapForDisplayAsync(s, reqWidth, reqHeight);

            if (pickedFile.Data is WelriVio.Utility.ILocalFileInfo file)
                return await LoadScaledDownBitmapForDisplayAsync(file.FullFilePath, reqWidth, reqHeight);

            var bitmap = pickedFile.Data as Bitmap;
            if (bitmap != null)
            {
                // An in-memory bitmap is scaled to exactly reqHeight with width following the
                // aspect ratio, ignoring reqWidth and possibly enlarging; 800x600 with reqHeight
                // 300 becomes 400x300.
                float scaleFactor = (float)reqHeight / bitmap.Height;
                int newWidth = (int)(bitmap.Width * scaleFactor);
                return Bitmap.CreateScaledBitmap(bitmap, newWidth, reqHeight, false);
            }
            return null;
		}

		/// <summary>
		/// Calculates the bitmap dimensions and asynchronously returns a bitmap from the byte array.
		/// </summary>
		/// <param name="data">The byte array to read the bitmap from.</param>
		/// <param name="reqWidth">The requested width of the bitmap.</param>
		/// <param name="reqHeight">The requested height of the bitmap.</param>
		/// <returns>An instance of Bitmap</returns>
		public static async Task<Bitmap> LoadScaledDownBitmapForDisplayAsync(byte[] data, int reqWidth, int reqHeight)
		{
			//Just decode bounds first
			var options = new BitmapFactory.Options();
			options.InJustDecodeBounds = true;
			await BitmapFactory.DecodeByteArrayAsync(data, 0, data.Length, options);

			//Calculate sample size then load whole image
			options.InSampleSize = CalculateInSampleSize(options.OutWidth, options.OutHeight, reqWidth, reqHeight);
			options.InJustDecodeBounds = false;
			return await BitmapFactory.DecodeByteArrayAsync(data, 0, data.Length, options);
		}

        /// <summary>
        /// Same two-pass decode as the byte overload, then reads EXIF from the path on a worker
        /// thread and rotates, which replaces and recycles the decoded bitmap when a transform is
        /// needed.
        /// </summary>
        public static async Task<Bitmap> LoadScaledDownBitmapForDisplayAsync(string filePath, int reqWidth, int reqHeight)
		{
			//Ref: http://developer.android.com/training/displaying-bitmaps/load-bitmap.html#load-bitmap

			var options = new BitmapFactory.Options();
			options.InJustDecodeBounds = true;
			await BitmapFactory.DecodeFileAsync(filePath, options);

            options.InSampleSize = CalculateInSampleSize(options.OutWidth, options.OutHeight, reqWidth, reqHeight);
			options.InJustDecodeBounds = false;
            Bitmap bitmap = await BitmapFactory.DecodeFileAsync(filePath, options);

			await Task.Run(() =>
			{
				//Check if image needs to be rotated
				var exif = new ExifInterface(filePath);
				RotateImage(ref bitmap, exif);
			});

			//This brings the complete image to memory
			return bitmap;
		}

		/// <summary>
		/// Doubles the sample size while both half-dimensions, divided by it, stay above the
		/// request. For 4000x3000 and 500x500 the halves are 2000 and 1500: size 1 and 2 keep both
		/// above 500, at 4 the width reaches 500, so 4 is returned and the decode is 1000x750,
		/// still covering the request. Images no larger than the request keep 1.
		/// </summary>
		private static int CalculateInSampleSize(int imageWidth, int imageHeight, int reqWidth, int reqHeight)
		{
			double inSampleSize = 1;

			var height = (float)imageHeight;
			var width = (float)imageWidth;

			if (height > reqHeight || width > reqWidth)
			{
				var heightRatio = (int)(height / 2);
				var widthRatio = (int)(width / 2);

				while ((heightRatio / inSampleSize) > reqHeight
					&& (widthRatio / inSampleSize) > reqWidth)
				{
					inSampleSize *= 2;
				}
			}
			return (int)inSampleSize;
		}

		/// <summary>
		/// Recycles the native pixels, disposes the managed wrapper, nulls the caller's reference
		/// and forces a full garbage collection on every call; a null bitmap is accepted.
		/// </summary>
		public static void DisposeBitmap(ref Bitmap bitmap)
		{
			bitmap?.Recycle();
			bitmap?.Dispose();
			bitmap = null;
			GC.Collect();
		}

		/// <summary>
		/// Decodes the bytes, center-crops the largest square and clips it to a circle, optionally
		/// stroking a light gray ring 5% of the side wide; null, empty or undecodable data gives
		/// null. A 400x300 image uses source rect 50,0 to 350,300, giving a 300x300 result with a
		/// 15-pixel border.
		/// </summary>
		public static Drawable GetRoundedDrawable(Resources res, byte[] imageData, bool addBorder = false)
		{
			if (imageData == null || imageData.Length == 0)
				return null;

			Bitmap bitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
			if (bitmap != null)
			{
				// Crop bitmap to square
				int size = Math.Min(bitmap.Width, bitmap.Height);
				Bitmap resultBitmap = Bitmap.CreateBitmap(size, size, Bitmap.Config.Argb8888);
				Canvas canvas = new Canvas(resultBitmap);
				Android.Graphics.Path path = new Android.Graphics.Path();
				path.AddCircle(size / 2, size / 2, size / 2, Android.Graphics.Path.Direction.Ccw);
				canvas.ClipPath(path);
				var source = bitmap;
				var destRect = new Rect(0, 0, size, size);
				canvas.DrawBitmap(bitmap, new Rect(bitmap.Width / 2 - size / 2, bitmap.Height / 2 - size / 2,
												size + (bitmap.Width / 2 - size / 2), size + (bitmap.Height / 2 - size / 2)), destRect, null);

				if (addBorder)
				{
					var borderWidth = size * 0.05f;
					var borderPaint = new Paint { Color = Color.LightGray, StrokeWidth = borderWidth, AntiAlias = true, Dither = true };
					borderPaint.SetStyle(Paint.Style.Stroke);
					// The radius is reduced by half the stroke width so the whole ring lies inside
					// the clipped circle.
					canvas.DrawCircle(size / 2, size / 2, (size / 2) - (borderWidth / 2f), borderPaint);
				}

				return new BitmapDrawable(res, resultBitmap);
			}

			return null;
		}

	}
}
