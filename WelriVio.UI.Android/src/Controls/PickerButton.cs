/*
 * Builds a picker tile: a vertical, centred LinearLayout with a dotted-line background that stacks
 * a tinted icon above a text label. The constructor sets layout, background and gravity before
 * Initialize adds the children, and the icon and label are added only when an image is supplied.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Images;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    public sealed class PickerButton : LinearLayout
    {
        public PickerButton(Context context, UmaImage image, string label) : base(context)
        {
            Orientation = Android.Widget.Orientation.Vertical;
            Background = ContextCompat.GetDrawable(Context, Resource.Drawable.dotted_line_button_background);
            SetGravity(GravityFlags.Center);
            Initialize(image, label);
        }

        private void Initialize(UmaImage image, string label)
        {
            // Four density-independent pixels converted to screen pixels, shared as the icon's top
            // padding and the label's top and bottom padding.
            var padding = (int) DisplayHelper.ConvertDpToPixel(4, Context);

            if (image != null)
            {
                // The image is rendered to a 30 by 30 drawable tinted with the hint text colour
                // from the granite token.
                Drawable drawable = new UmaImageView(Context, image, UmaColor.FromGraniteToken("granite-color-text-hint").ToUIColor()).ToDrawable(30, 30);

                var imageView = new ImageView(Context);
                imageView.SetImageDrawable(drawable);
                imageView.SetBackgroundColor(Color.Transparent);
                imageView.SetScaleType(ImageView.ScaleType.FitCenter);
                imageView.LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent) { Gravity = GravityFlags.Top | GravityFlags.CenterHorizontal };
                imageView.SetPadding(0, padding, 0, 0);

                var textView = new TextView(Context);
                textView.SetTextIsSelectable(false);
                textView.SetPadding(0, padding, 0, padding);
                textView.LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent) { Gravity = GravityFlags.Center }; ;
                textView.SetTextColor(Color.Rgb(34, 34, 34));
                textView.SetTextSize(Android.Util.ComplexUnitType.Sp, 14f);
                textView.Text = label;

                // Add order sets the stacking, so in the vertical layout the icon sits above the
                // label.
                this.AddView(imageView);
                this.AddView(textView);
            }
        }
    }
}
