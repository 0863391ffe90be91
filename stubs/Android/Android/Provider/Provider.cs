// Stand-in for Android.Provider: fixed device settings and the media store's image access over files.
using Android.Content;
using Android.Graphics;

namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";
			public const string DefaultInputMethod = "default_input_method";

			/// <summary>The stand-in device's fixed settings.</summary>
			public static string GetString(ContentResolver resolver, string name)
			{
				switch (name)
				{
					case AndroidId: return "5374616e64496e00";
					case DefaultInputMethod: return "com.standin.keyboard/.StandInIME";
					default: return null;
				}
			}
		}
	}

	public static class DocumentsContract
	{
		public static string GetDocumentId(Net.Uri uri)
		{
			var segments = uri.PathSegments;
			// Accepts a document segment at any position, while Android accepts it only first or,
			// in tree uris, third.
			var i = segments.IndexOf("document");
			if (i < 0 || i + 1 >= segments.Count)
				throw new Java.Lang.IllegalArgumentException("Invalid URI: " + uri);
			return segments[i + 1];
		}
	}

	public static class MediaStore
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";

		public static class Images
		{
			public static class Media
			{
				public static readonly Net.Uri ExternalContentUri = Net.Uri.Parse("content://media/external/images/media");

				public static Bitmap GetBitmap(ContentResolver cr, Net.Uri url)
				{
					using (var s = cr.OpenInputStream(url))
						return BitmapFactory.DecodeStream(s);
				}
			}
		}
	}
}
