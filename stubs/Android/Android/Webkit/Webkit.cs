// Stand-in for Android.Webkit: a web view that keeps what it was asked to load (no browser engine), and MIME types by extension.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	public class WebView : Widget.AbsoluteLayout
	{
		public WebView(Context context) : base(context) { }
		public string Url { get; private set; }
	}

	public class MimeTypeMap : Java.Lang.Object
	{
		public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

		/// <summary>
		/// Only these extensions are known in this stub; Android's map knows many more, so an
		/// unlisted extension gives null here where Android may return a type.
		/// </summary>
		private static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif", ["bmp"] = "image/bmp", ["webp"] = "image/webp",
			["pdf"] = "application/pdf", ["txt"] = "text/plain", ["html"] = "text/html", ["htm"] = "text/html", ["xml"] = "text/xml", ["json"] = "application/json",
			["doc"] = "application/msword", ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
			["xls"] = "application/vnd.ms-excel", ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
			["mp4"] = "video/mp4", ["3gp"] = "video/3gpp", ["mp3"] = "audio/mpeg", ["wav"] = "audio/wav", ["zip"] = "application/zip", ["csv"] = "text/csv",
		};

		public string GetMimeTypeFromExtension(string extension) => extension != null && Types.TryGetValue(extension, out var t) ? t : null;
	}
}

namespace Android.Widget
{
	public class AbsoluteLayout : ViewGroup
	{
		public AbsoluteLayout(Context context) : base(context) { }
	}
}
