/*
 * Binds one picked file to a recycler row that shows its name and a preview scaled to a fixed
 * height. Loading starts when the row's view is attached, and the bitmap is released when the view
 * is detached, reset or disposed. A version counter is bumped on each release, so a load that
 * finishes after its row was released drops its result. Taps on the title or image are reported
 * with the adapter position.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Graphics.Drawable;
using AndroidX.RecyclerView.Widget;
using WelriVio.Framework.UI.Images;
using WelriVio.UI.Helpers;
using WelriVio.UI.Icons;
using WelriVio.UI.Images;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements.ImageViewers
{
	public class ImageViewerViewHolder : RecyclerView.ViewHolder
	{
		public event EventHandler<int> Click;
		private readonly int _height;
		private TextView _imageTitleTextView;
		private ImageView _imageView;
		private bool _imageLoaded;
		/// <summary>
		/// DisposeBitmap increments this, and a load compares it with the value it started with to
		/// detect that it is stale.
		/// </summary>
		private int _loadVersion;
		private ILogger _logger;

		public ImageViewerItem ImageViewerItem { get; set; }

		public ImageViewerViewHolder(View itemView, ILogger logger, int imageViewHeight) : base(itemView)
		{
			_height = imageViewHeight;
			_logger = logger;

			_imageTitleTextView = itemView.FindViewById<TextView>(Resource.Id.ImageTitle);
			_imageView = itemView.FindViewById<ImageView>(Resource.Id.ImageView);

			// Set fixed height
			_imageView.LayoutParameters.Height = imageViewHeight;

			_imageTitleTextView.Click += OnClicked;
			_imageView.Click += OnClicked;

			ItemView.ViewAttachedToWindow += ItemView_ViewAttachedToWindow;
			ItemView.ViewDetachedFromWindow += ItemView_ViewDetachedFromWindow;
		}

		private async void ItemView_ViewAttachedToWindow(object sender, View.ViewAttachedToWindowEventArgs e)
		{
			// ImageViewerItem must be set before the row is attached, because it is read here
			// without a null check.
			_imageTitleTextView.Text = ImageViewerItem.FileName;
			await LoadImageAsync();
		}

		private void ItemView_ViewDetachedFromWindow(object sender, View.ViewDetachedFromWindowEventArgs e)
		{
			_imageTitleTextView.Text = default;
			DisposeBitmap();
		}

		private async Task LoadImageAsync()
		{
			try
			{
				if (!_imageLoaded)
				{
					var version = _loadVersion;
					var bitmap = await ImageHelper.LoadScaledDownBitmapForDisplayAsync(ImageViewerItem.PickedFile, 0, _height);

					// Example: a load starts at version 3, the row is detached and DisposeBitmap
					// moves it to 4, so the returned bitmap is freed and not shown.
					if (version != _loadVersion)
					{
						if (bitmap != null)
							ImageHelper.DisposeBitmap(ref bitmap);
						return;
					}

					if (bitmap != null)
					{
						_imageView.SetImageBitmap(bitmap);
						_imageLoaded = true;
					}
					else if (ImageViewerItem is DocumentItem)
					{
						// A document without a bitmap gets a document icon and counts as loaded,
						// so reattaching does not retry it.
						var drawable = DrawableCompat.Wrap(new UmaImageView(ItemView.Context, IconUtils.Document, Android.Graphics.Color.Black).ToDrawable(_height, _height));
						_imageView.SetImageDrawable(drawable);
						_imageLoaded = true;
					}
					else
					{
						// Any other missing bitmap shows the close icon but leaves the flag false,
						// so the next attach tries again.
						var drawable = DrawableCompat.Wrap(new UmaImageView(ItemView.Context, IconUtils.DocumentClose, Android.Graphics.Color.Black).ToDrawable(_height, _height));
						_imageView.SetImageDrawable(drawable);
						_imageLoaded = false;
					}
				}
			}
			catch (Exception e)
			{
				try
				{
					// If drawing this fallback throws, finally still clears the flag, but that
					// exception leaves before the log call.
					var drawable = DrawableCompat.Wrap(new UmaImageView(ItemView.Context, IconUtils.DocumentClose, Android.Graphics.Color.Black).ToDrawable(_height, _height));
					_imageView.SetImageDrawable(drawable);
				}
				finally
				{
					_imageLoaded = false;
				}

				_logger.HandleException(WelriVio.Utility.ExceptionType.Unhandled, e);
			}
		}

		private void OnClicked(object sender, EventArgs args)
		{
			// AdapterPosition is read at tap time, so it gives the row's current position.
			Click?.Invoke(sender, AdapterPosition);
		}

		public void ResetViewHolder()
		{
			_imageTitleTextView.Text = default;
			ImageViewerItem = default;

			DisposeBitmap();
		}

		private void DisposeBitmap()
		{
			if (_imageView.Drawable is BitmapDrawable drawable)
			{
				var bitmap = drawable.Bitmap;
				ImageHelper.DisposeBitmap(ref bitmap);
			}
			// Clearing also drops any icon drawable, and bumping the version invalidates an
			// in-flight load.
			_imageView.SetImageBitmap(default);
			_imageLoaded = false;
			_loadVersion++;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ResetViewHolder();

				ItemView.ViewAttachedToWindow -= ItemView_ViewAttachedToWindow;
				ItemView.ViewDetachedFromWindow -= ItemView_ViewDetachedFromWindow;
			}

			base.Dispose(disposing);
		}
	}
}
