/*
 * Builds the title view that tree pages place in the toolbar. It is a rounded, translucent purple
 * container with a white ripple, holding a single-line white title followed by a 16 dp
 * down-triangle. Title reads and writes the label text directly, and click handling is left to
 * whoever owns the view.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using WelriVio.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Icons;
using WelriVio.UI.Images;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using Orientation = Android.Widget.Orientation;
using View = Android.Views.View;

namespace WelriVio.Framework.UI.Trees
{
	public class TreePageHeader : LinearLayout
	{
		private readonly TextView _label;
		private readonly UmaImageView _arrow;
		private readonly LinearLayout _container;

		public string Title
		{
			get => _label.Text;
			set => _label.Text = value;
		}

		public TreePageHeader(Context context) : base(context)
		{
			Orientation = Orientation.Horizontal;
			_container = new LinearLayout(Context);
			// Padding is 8 dp horizontally and 5 dp vertically, converted from dp by the
			// extension.
			_container.SetPaddingDp(8, 5, 8, 5);

			_container.Background = GetBackgroundDrawable();

			_label = new TextView(Context)
			{
				LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
				{
					Gravity = GravityFlags.CenterVertical | GravityFlags.Left,
					Weight = 1
				}
			};
			_label.SetTextAppearance(Framework.Resource.Style.FieldStyle_OpenSansFont);
			_label.SetSingleLine();
			_label.Ellipsize = TextUtils.TruncateAt.End;
			// Looks up the titleTextAppearance of the theme's toolbar style, giving 0 if none is
			// set. Applying it next overrides parts of the font style set just above, and the
			// white colour set afterwards overrides both.
			int textStyle = TintTypedArray.ObtainStyledAttributes(Context, null, Framework.Resource.Styleable.Toolbar,
				Framework.Resource.Attribute.toolbarStyle, 0)
				.GetResourceId(Framework.Resource.Styleable.Toolbar_titleTextAppearance, 0);
			_label.SetTextAppearance(context, textStyle);
			_label.SetTextColor(Color.White);
			_container.AddView(_label);


			// The arrow is a 16 dp square, placed 16 dp after the title.
			int arrowSize = (int)DisplayHelper.ConvertDpToPixel(16, Context);
			_arrow = new UmaImageView(Context)
			{
				LayoutParameters = new LayoutParams(arrowSize, arrowSize)
				{
					Gravity = GravityFlags.CenterVertical | GravityFlags.Left,
					MarginStart = (int)DisplayHelper.ConvertDpToPixel(16, Context)
				},
				Color = Color.White,
				Image = IconUtils.TriangleDown
			};
			_container.AddView(_arrow);

			// The container wraps its content, so the header is only as wide as the title and
			// arrow, within the parent's limits.
			AddView(_container, new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent) { Gravity = GravityFlags.CenterVertical | GravityFlags.Left });

		}

		private RippleDrawable GetBackgroundDrawable()
		{
			UmaColor colorFromConstants = UmaColors.WeltadorPurpleDark;
			// The dark purple at 40% alpha.
			Color uiColor = colorFromConstants.ColorWithAlpha(0.4f).ToUIColor();

			var backgroundDrawable = new GradientDrawable();
			backgroundDrawable.SetColor(uiColor);
			backgroundDrawable.SetCornerRadius((int)DisplayHelper.ConvertDpToPixel(5, Context));
			// The white ripple draws over the rounded background. With a null mask it is clipped
			// to that content layer, so it follows the 5 dp corners.
			var rippleDrawable = new RippleDrawable(ColorStateList.ValueOf(Color.White), backgroundDrawable, null);
			rippleDrawable.SetColor(ColorStateList.ValueOf(Color.White));
			return rippleDrawable;
		}
	}
}
