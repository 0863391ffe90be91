/*
 * Draws a Badge as a rounded pill inside an inner container, holding an optional 16 dp icon, a 4
 * dp gap and a text label. Setting Badge moves a weak property-changed subscription to the new
 * object and runs every Update method, while later property changes run only the methods that
 * property affects. Each time the view is attached to a window, RecreateLabel discards the child
 * views, builds new ones and reapplies all state. The Update methods touch a child only while its
 * Java handle is non-zero.
 */
using System;
using System.ComponentModel;

using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using WelriVio.UI.Helpers;
using WelriVio.UI.Images;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
	public sealed class BadgeView : LinearLayout
	{
		Badge _badge;
		UmaImageView _image;
		TextView _label;
		Space _space;
		LinearLayout _container;
		/// <summary>
		/// While false, UpdateVisibility leaves the current Visibility alone. UpdateSpacer sets
		/// this flag from whether the spacer still has a Java peer.
		/// </summary>
		bool _isVisible;

		public Badge Badge
		{
			get
			{
				return _badge;
			}
			set
			{
				if (_badge != value)
				{
					Badge oldBadge = _badge;
					_badge = value;
					OnBadgeChanged(oldBadge, _badge);
				}
			}
		}

		public BadgeView(Context context) : base(context, null)
		{
			Initialize();
		}

		public BadgeView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public BadgeView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		void Initialize()
		{
			_container = new LinearLayout(Context);
			// This background must be a GradientDrawable, because UpdateColor casts it in order to
			// set the fill and the stroke.
			_container.SetBackgroundResource(Resource.Drawable.BadgeBackground);

			Orientation = Android.Widget.Orientation.Horizontal;

			int size = (int)DisplayHelper.ConvertDpToPixel(16, Context);

			_image = new UmaImageView(Context);
			_image.LayoutParameters = new LinearLayout.LayoutParams(size, size) { Gravity = GravityFlags.CenterVertical | GravityFlags.Left };
			_container.AddView(_image);

			_space = new Space(Context);
			_space.LayoutParameters = new LayoutParams((int)DisplayHelper.ConvertDpToPixel(4, Context), 1);
			_container.AddView(_space);

			_label = new TextView(Context);
			_label.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) { Gravity = GravityFlags.CenterVertical | GravityFlags.Left };
			_container.AddView(_label);

			LinearLayout.LayoutParams p = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			
			AddView(_container, p);

			_isVisible = true;
		}

		void OnBadgeChanged(Badge oldValue, Badge newValue)
		{
			if (oldValue != null)
			{
				oldValue.WeakPropertyChanged -= BadgePropertyChanged;
			}
			if (newValue != null)
			{
				newValue.WeakPropertyChanged += BadgePropertyChanged;
			}
			UpdateImage();
			UpdateText();
			UpdateColor();
			UpdateSpacer();
			// UpdateSpacer must run before UpdateVisibility, because it sets the _isVisible flag
			// that UpdateVisibility reads.
			UpdateVisibility();
		}

		void BadgePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Property names are matched as literal strings, so any other name, or a renamed
			// property, triggers no update.
			switch (e.PropertyName)
			{
				// Image and text changes also refresh the spacer, which depends on both, and the
				// overall visibility.
				case "Image":
				case "ShowImage":
					UpdateImage();
					UpdateSpacer();
					UpdateVisibility();
					break;

				case "Text":
				case "ShowText":
					UpdateText();
					UpdateSpacer();
					UpdateVisibility();
					break;

				case "Color":
					UpdateColor();
					break;
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		protected override void OnAttachedToWindow()
		{
			// The children are rebuilt before the base attach runs, so the new views are already
			// in place when the layout is attached.
			RecreateLabel();
			base.OnAttachedToWindow();
		}

		protected override void OnDetachedFromWindow()
		{
			base.OnDetachedFromWindow();
		}

		void UpdateImage()
		{
			if (_image.Handle != IntPtr.Zero)
			{
				_image.Image = Badge?.Image;
			}
			if (_image.Handle != IntPtr.Zero)
			{
				// Gone removes the icon's 16 dp from the layout. A null Badge counts as not shown.
				_image.Visibility = (Badge?.ShowImage ?? false) ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		void UpdateColor()
		{
			if (_label.Handle != IntPtr.Zero || _label != null)
			{
				GradientDrawable drawable = (GradientDrawable)_container.Background;
				// With no Badge, the fill falls back to light purple, and the 1 dp stroke, icon
				// and text fall back to purple.
				drawable.SetColor(Badge?.BackgroundColor.ToUIColor() ?? UmaColors.WeltadorPurpleLight.ToUIColor());
				drawable.SetStroke((int)DisplayHelper.ConvertDpToPixel(1, Context), Badge?.Color.ToUIColor() ?? UmaColors.WeltadorPurple.ToUIColor());

				if (_image.Handle != IntPtr.Zero)
				{
					_image.Color = Badge?.ForegroundColor.ToUIColor() ?? UmaColors.WeltadorPurple.ToUIColor();
				}
				if (_label.Handle != IntPtr.Zero)
				{
					_label.SetTextColor(Badge?.ForegroundColor.ToUIColor() ?? UmaColors.WeltadorPurple.ToUIColor());
				}
			}
		}

		void UpdateVisibility()
		{
			if (_isVisible)
			{
				// Invisible, not Gone, so a hidden badge still takes up its measured space.
				Visibility = Badge != null && Badge.IsVisible ? ViewStates.Visible : ViewStates.Invisible;
			}
		}

		void UpdateText()
		{
			if (_label.Handle != IntPtr.Zero || _label != null)
			{
				if (_label.Handle != IntPtr.Zero)
				{
					// A null Badge or null text shows an empty label.
					_label.Text = Badge?.Text ?? string.Empty;
				}
				if (_label.Handle != IntPtr.Zero)
				{
					_label.Visibility = (Badge?.ShowText ?? false) ? ViewStates.Visible : ViewStates.Gone;
				}
			}
		}

		void UpdateSpacer()
		{
			// The 4 dp gap appears only when an icon and non-empty text are both shown. For
			// example, ShowImage true with a null Image hides it.
			bool haveSpace = Badge != null && Badge.ShowImage && Badge.Image != null && Badge.ShowText && !string.IsNullOrEmpty(Badge.Text);

			if (_space.Handle != IntPtr.Zero)
			{
				_space.Visibility = haveSpace ? ViewStates.Visible : ViewStates.Gone;
				_isVisible = true;
			}
			else
			{
				_isVisible = false;
			}
		}

		void RecreateLabel()
		{
			// Only the old children are dropped. The Badge subscription targets this view, not the
			// children, so it is kept.
			RemoveAllViews();

#pragma warning disable CA1422
			_container = new LinearLayout(Context);
			_container.SetBackgroundResource(Resource.Drawable.BadgeBackground);

			Orientation = Android.Widget.Orientation.Horizontal;

			int size = (int)DisplayHelper.ConvertDpToPixel(16, Context);

			_image = new UmaImageView(Context);
			_image.LayoutParameters = new LinearLayout.LayoutParams(size, size) { Gravity = GravityFlags.CenterVertical | GravityFlags.Left };
			_container.AddView(_image);

			_space = new Space(Context);
			_space.LayoutParameters = new LayoutParams((int)DisplayHelper.ConvertDpToPixel(4, Context), 1);
			_container.AddView(_space);

			_label = new TextView(Context);
			_label.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) { Gravity = GravityFlags.CenterVertical | GravityFlags.Left };
			_container.AddView(_label);

			LinearLayout.LayoutParams p = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

			AddView(_container, p);
#pragma warning restore CA1422

			// Same order as in OnBadgeChanged, so the new children pick up the current Badge
			// state.
			UpdateImage();
			UpdateText();
			UpdateColor();
			UpdateSpacer();
			UpdateVisibility();
		}
	}
}
