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
		private WebViewClient _client;
		private readonly Dictionary<string, Java.Lang.Object> _interfaces = new Dictionary<string, Java.Lang.Object>();

		public WebView(Context context) : base(context) { }
		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }
		/// <summary>The HTML last loaded (the host can show its text).</summary>
		public string Data { get; private set; }
		public void SetWebViewClient(WebViewClient client) => _client = client;
		public void AddJavascriptInterface(Java.Lang.Object @object, string name) => _interfaces[name] = @object;

		public void LoadUrl(string url)
		{
			Url = url;
			Finished(url);
		}

		public void LoadData(string data, string mimeType, string encoding) => LoadDataWithBaseURL(null, data, mimeType, encoding, null);

		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			Data = data;
			Url = baseUrl ?? "about:blank";
			Finished(Url);
		}


		private void Finished(string url) => StandIn.Device.Loop.Post(() => _client?.OnPageFinished(this, url), TimeSpan.Zero, this);

		public bool CanGoBack() => false;
		public void GoBack() { }
		public void Destroy() { }
	}

	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
		public bool UseWideViewPort { get; set; }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual void OnPageFinished(WebView view, string url) { }
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
		public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
	}

	public class WebChromeClient : Java.Lang.Object { }

	public interface IWebResourceRequest : IJavaObject
	{
		Net.Uri Url { get; }
	}

	public interface IValueCallback : IJavaObject
	{
		void OnReceiveValue(Java.Lang.Object value);
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class JavascriptInterfaceAttribute : Attribute { }

	public class MimeTypeMap : Java.Lang.Object
	{
		public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

		private static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif", ["bmp"] = "image/bmp", ["webp"] = "image/webp",
			["pdf"] = "application/pdf", ["txt"] = "text/plain", ["html"] = "text/html", ["htm"] = "text/html", ["xml"] = "text/xml", ["json"] = "application/json",
			["doc"] = "application/msword", ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
			["xls"] = "application/vnd.ms-excel", ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
			["mp4"] = "video/mp4", ["3gp"] = "video/3gpp", ["mp3"] = "audio/mpeg", ["wav"] = "audio/wav", ["zip"] = "application/zip", ["csv"] = "text/csv",
		};

		public string GetMimeTypeFromExtension(string extension) => extension != null && Types.TryGetValue(extension, out var t) ? t : null;

		public string GetExtensionFromMimeType(string mimeType)
		{
			foreach (var kv in Types)
				if (kv.Value == mimeType)
					return kv.Key;
			return null;
		}

		public static string GetFileExtensionFromUrl(string url)
		{
			var path = (url ?? "").Split('?', '#')[0];
			var dot = path.LastIndexOf('.');
			return dot >= 0 && dot > path.LastIndexOf('/') ? path.Substring(dot + 1) : "";
		}
	}
}

namespace Android.Widget
{
	public class AbsoluteLayout : ViewGroup
	{
		public AbsoluteLayout(Context context) : base(context) { }
		public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AbsoluteLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}
}
