// Stand-in for the small third-party bindings: Syncfusion Android controls (segmented control, image editor, picker), PhotoView, and the SAX reader interface Html's tag handler names.
using System;
using System.Collections;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Syncfusion.Android.Buttons
{
	public enum SelectionIndicatorPosition
	{
		Fill,
		Top,
		Bottom,
		Border,
	}

	public enum SegmentDisplayMode
	{
		Text,
		Image,
		ImageWithText,
	}

	public class SelectionIndicatorSettings : Java.Lang.Object
	{
		public Color Color { get; set; }
		public int StrokeThickness { get; set; }
		public SelectionIndicatorPosition Position { get; set; }
	}

	public class SfSegmentItem : Java.Lang.Object
	{
		public string Text { get; set; }
		public Color FontColor { get; set; }
		public Color BackgroundColor { get; set; }
		public bool IsEnabled { get; set; } = true;
	}

	/// <summary>A row of segments; the selected index changes when the host picks one.</summary>
	public class SfSegmentedControl : FrameLayout
	{
		private int _selected = -1;

		public SfSegmentedControl(Context context) : base(context) { }
		public SfSegmentedControl(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

		public IEnumerable ItemsSource { get; set; }
		public SelectionIndicatorSettings SelectionIndicatorSettings { get; set; } = new SelectionIndicatorSettings();
		public SegmentDisplayMode DisplayMode { get; set; }
		public Color BackColor { get; set; }
		public Color BorderColor { get; set; }
		public Color FontColor { get; set; }
		public Color SegmentBackgroundColor { get; set; }
		public int SegmentHeight { get; set; }
		public int SegmentPadding { get; set; }
		public int VisibleSegmentsCount { get; set; }

		public int SelectedIndex
		{
			get => _selected;
			set
			{
				if (_selected == value)
					return;
				_selected = value;
				SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(value));
			}
		}

		public class SelectionChangedEventArgs : EventArgs
		{
			public SelectionChangedEventArgs(int index) { Index = index; }
			public int Index { get; }
		}
	}
}

namespace Syncfusion.SfImageEditor.Android
{
	/// <summary>An image editor with no editing tools on the stand-in device: Save hands the image back unchanged through ImageSaving.</summary>
	public class SfImageEditor : FrameLayout
	{
		public SfImageEditor(Context context) : base(context) { }
		public SfImageEditor(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<ImageSavingEventArgs> ImageSaving;
		public event EventHandler<ImageSavedEventArgs> ImageSaved;

		public Bitmap Bitmap { get; set; }

		public void Save()
		{
			var ms = new MemoryStream();
			Bitmap?.Compress(Bitmap.CompressFormat.Png, 100, ms);
			ms.Position = 0;
			var args = new ImageSavingEventArgs(ms);
			ImageSaving?.Invoke(this, args);
			if (!args.Cancel)
				ImageSaved?.Invoke(this, new ImageSavedEventArgs(null));
		}
	}

	public class ImageSavingEventArgs : EventArgs
	{
		public ImageSavingEventArgs(Stream stream) { Stream = stream; }
		public Stream Stream { get; }
		public bool Cancel { get; set; }
	}

	public class ImageSavedEventArgs : EventArgs
	{
		public ImageSavedEventArgs(string location) { Location = location; }
		public string Location { get; }
	}
}

namespace Com.Syncfusion.SfPicker
{
	public enum PickerMode
	{
		Default,
		Dialog,
	}

	public class SfPicker : FrameLayout
	{
		public SfPicker(Context context) : base(context) { }
		public SfPicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public PickerMode PickerMode { get; set; }
		public object SelectedItem { get; set; }
		public object ItemsSource { get; set; }
		public bool IsOpen { get; set; }
		public string ColumnHeaderText { get; set; }
		public double ColumnHeaderHeight { get; set; }
		public double PickerHeight { get; set; }
		public double PickerWidth { get; set; }
		public Color BackgroundColor { get; set; }

		/// <summary>The view under the wheels (the dialog's buttons).</summary>
		public View FooterView
		{
			get => _footerView;
			set
			{
				if (_footerView != null)
					RemoveView(_footerView);
				_footerView = value;
				if (value != null)
					AddView(value);
			}
		}

		private View _footerView;
	}
}

namespace ImageViews.Photo
{
	/// <summary>A zoomable image view; the stand-in has no gestures, so it is a plain image view.</summary>
	public class PhotoView : ImageView
	{
		public PhotoView(Context context) : base(context) { }
		public PhotoView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected PhotoView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public float MaximumScale { get; set; } = 3;
		public float Scale { get; set; } = 1;
		public bool Zoomable { get; set; } = true;
	}
}

namespace Org.Xml.Sax
{
	public interface IXMLReader : IJavaObject
	{
		Java.Lang.Object GetProperty(string name);
	}
}
