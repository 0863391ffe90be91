/*
 * Shows an Address as a text block of its FormattedAddress, with a map-pin button beside it that
 * opens the address in a map app. Setting Address moves a weak property-changed subscription from
 * the old object to the new one. Both that swap and every later property change run UpdateAddress,
 * which rebuilds the text and the button state. The child views are built once in Initialize, so
 * each constructor must call it before Address can be set.
 */
using System;
using System.ComponentModel;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using WelriVio.UI.Helpers;
using WelriVio.UI.Icons;
using WelriVio.UI.Images;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
	public sealed class AddressView : LinearLayout
	{
		/// <summary>
		/// Shared by all instances and computed once from the first instance's context: 4 dp
		/// converted to pixels, then used as the top and bottom padding of the text.
		/// </summary>
		static int _pixelPadding;

		Address _address;
		TextView _addressView;
		ImageButton _openMapButton;

		public Address Address
		{
			get
			{ 
				return _address; 
			}
			set
			{
				// Compares references, so assigning the same object again does nothing and never
				// adds a second subscription.
				if (_address != value)
				{
					Address oldAddress = _address;
					_address = value;
					OnAddressChanged(oldAddress, _address);
				}
			}
		}

		/// <summary>
		/// Both flags are read only inside UpdateAddress, so changing them takes effect at the next
		/// Address change or property change.
		/// </summary>
		public bool ShowButton { get; set; } = true;
		public bool SetSelectable { get; set; } = true;

		public AddressView(Context context) : base(context, null)
		{
			Initialize();
		}

		public AddressView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public AddressView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		void Initialize()
		{
			if (_pixelPadding == 0)
			{
				_pixelPadding = (int)DisplayHelper.ConvertDpToPixel(4, Context);
			}

			Orientation = Android.Widget.Orientation.Horizontal;

			Drawable drawable = new UmaImageView(Context, IconUtils.Location, UmaColors.WeltadorGrayDark.ToUIColor()).ToDrawable(40, 40);

			_openMapButton = new ImageButton(Context);
			_openMapButton.SetImageDrawable(drawable);
			_openMapButton.SetBackgroundColor(Color.Transparent);
			// Zero width with weights 0.2 here and 0.8 on the text splits the row width 20/80
			// between the button and the text.
			_openMapButton.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent) { Gravity = GravityFlags.Top | GravityFlags.Right, Weight = 0.2f };
			// ImageView's default filter mode paints the icon's drawn pixels in this color.
			_openMapButton.SetColorFilter(Color.Purple);

			_openMapButton.Click += OpenMapButton_Click;

			_addressView = new TextView(Context);
			_addressView.SetTextIsSelectable(true);
			_addressView.SetPadding(0, _pixelPadding, 0, _pixelPadding);
			_addressView.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent) { Weight = 0.8f };
			_addressView.SetTextColor(Color.Rgb(34, 34, 34));
			_addressView.SetTextSize(ComplexUnitType.Dip, 18);

			AddView(_addressView);
			AddView(_openMapButton);
		}

		void OpenMapButton_Click(object sender, EventArgs e)
		{
			// With no Address, null is passed on to the launcher.
			AppLauncher.OpenMap(Context, Address?.GetAddressToOpenMap());
		}

		void OnAddressChanged(Address oldValue, Address newValue)
		{
			if (oldValue != null)
			{
				// Unsubscribing the old object stops its changes from updating this view.
				oldValue.WeakPropertyChanged -= AddressPropertyChanged;
			}
			if (newValue != null)
			{
				newValue.WeakPropertyChanged += AddressPropertyChanged;
			}
			UpdateAddress();
		}

		void AddressPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdateAddress();
		}

		void UpdateAddress()
		{
			// Gone, rather than Invisible, frees the button's share of the row when the flag is
			// off or the address is null or empty.
			_openMapButton.Visibility = ShowButton && Address != null && !Address.IsEmpty ? ViewStates.Visible : ViewStates.Gone;
			_addressView.Text = Address?.FormattedAddress;
			// Selectability is set true in Initialize but replaced by the SetSelectable flag on
			// every update.
			_addressView.SetTextIsSelectable(SetSelectable);
		}
	}
}
