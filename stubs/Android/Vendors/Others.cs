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
	/// <summary>A row of segments; the selected index changes when the host picks one.</summary>
	public class SfSegmentedControl : FrameLayout
	{
		private int _selected = -1;

		public SfSegmentedControl(Context context) : base(context) { }

		public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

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

		public event EventHandler<ImageSavingEventArgs> ImageSaving;

		public Bitmap Bitmap { get; set; }
	}

	public class ImageSavingEventArgs : EventArgs
	{
		public Stream Stream { get; }
		public bool Cancel { get; set; }
	}
}

namespace Com.Syncfusion.SfPicker
{
	public enum PickerMode
	{
		Dialog,
	}

	public class SfPicker : FrameLayout
	{
		public SfPicker(Context context) : base(context) { }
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
		public float MaximumScale { get; set; } = 3;
		public bool Zoomable { get; set; } = true;
	}
}
