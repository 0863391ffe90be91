// Stand-in for the rest of Android.Content: dialog callbacks, broadcast receivers and content providers, the content resolver over files.
using System;
using System.IO;
using Android.Database;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	public interface IDialogInterface : IJavaObject
	{
	}

	public interface IDialogInterfaceOnKeyListener : IJavaObject
	{
		bool OnKey(IDialogInterface dialog, Views.Keycode keyCode, Views.KeyEvent e);
	}

	public interface IDialogInterfaceOnDismissListener : IJavaObject
	{
		void OnDismiss(IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnCancelListener : IJavaObject
	{
		void OnCancel(IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnShowListener : IJavaObject
	{
		void OnShow(IDialogInterface dialog);
	}

	public static class DialogInterface
	{
		public const int ButtonPositive = -1;
		public const int ButtonNegative = -2;
		public const int ButtonNeutral = -3;
	}

	public enum DialogButtonType
	{
		Positive = -1,
		Negative = -2,
		Neutral = -3,
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		protected BroadcastReceiver() { }
		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ContentProviderAttribute : Attribute
	{
		public ContentProviderAttribute(string[] authorities) { Authorities = authorities; }
		public string[] Authorities { get; }
		public bool Exported { get; set; }
		public bool GrantUriPermissions { get; set; }
		public string Name { get; set; }
	}

	/// <summary>Opens file: and content: uris as the files they stand for on the stand-in device.</summary>
	public class ContentResolver : Java.Lang.Object
	{
		internal static readonly ContentResolver Instance = new ContentResolver();

		internal static string PathOf(Net.Uri uri)
		{
			if (uri == null)
				throw new FileNotFoundException("null uri");
			var path = uri.Path;
			if (uri.Scheme == "content" && Net.Uri.ContentPaths.TryGetValue(uri.ToString(), out var p))
				path = p;
			if (path == null || !File.Exists(path))
				throw new Java.IO.FileNotFoundException("No content provider: " + uri);
			return path;
		}

		public Stream OpenInputStream(Net.Uri uri) => File.OpenRead(PathOf(uri));


		/// <summary>
		/// The mode is ignored, unlike Android, where "r", "w" and the other modes set how the file
		/// is opened.
		/// </summary>
		public ParcelFileDescriptor OpenFileDescriptor(Net.Uri uri, string mode) => new ParcelFileDescriptor(PathOf(uri));

		/// <summary>The columns a file answers: _data (its path), _size, _display_name.</summary>
		public ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => new FileCursor(PathOf(uri), projection);

		private sealed class FileCursor : Java.Lang.Object, ICursor
		{
			private readonly string _path;
			private readonly string[] _columns;
			private int _position = -1;

			public FileCursor(string path, string[] projection)
			{
				_path = path;
				_columns = projection ?? new[] { "_data", "_size", "_display_name" };
			}

			/// <summary>
			/// Always true, because the cursor has exactly one row, the file itself; an Android
			/// cursor returns false when it is empty.
			/// </summary>
			public bool MoveToFirst() { _position = 0; return true; }
			public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);
			public string GetString(int columnIndex)
			{
				switch (_columns[columnIndex])
				{
					case "_data": return _path;
					case "_size": return new FileInfo(_path).Length.ToString();
					case "_display_name": return Path.GetFileName(_path);
					default: return null;
				}
			}
			public long GetLong(int columnIndex) => long.TryParse(GetString(columnIndex), out var l) ? l : 0;
			public void Close() { }
		}
	}

	public abstract class ContentProvider : Java.Lang.Object
	{
	}
}
