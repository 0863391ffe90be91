/*
 * Shows a file field as a white vertical block: a purple caption on top and, below it, a field
 * control bound to the element's field with its own label hidden. The caption text is set once at
 * construction and is not updated afterwards.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Fields;
using WelriVio.UI.Helpers;
using WelriVio.UI.Images;
using WelriVio.UI.Services;
using WelriVio.Utility;
using AndroidColor = Android.Graphics.Color;

namespace WelriVio.Framework.UI.Elements.Selectors
{
    public class FileSelectorElementView : LinearLayout
    {
        private FieldControl _selectorFieldControl;
        private TextView _labelTextView;

        public FileSelectorElementView(Context context, FileSelectorElement element)
            : base(context)
        {
            Orientation = Android.Widget.Orientation.Vertical;
            SetBackgroundColor(AndroidColor.White);

            LayoutParams layoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            // Extension that sets this caption's margins from dp values.
            layoutParameters.SetMarginDp(context, 16, 8, 8, 0);
            _labelTextView = new TextView(context) { LayoutParameters = layoutParameters };
            _labelTextView.TextDirection = TextDirection.Locale;
            _labelTextView.SetTextColor(UmaColors.WeltadorPurple.ToUIColor());

            // The field control's own label is turned off because the caption above already shows
            // it.
            _selectorFieldControl = new FieldControl(context) { ShowLabel = false, Field = element.Field };

            // If the label is empty, the caption is still added but stays blank.
            if (!string.IsNullOrEmpty(element?.Field?.Label))
            {
                _labelTextView.Text = element.Field.Label;
            }

            AddView(_labelTextView);
            AddView(_selectorFieldControl);
        }
    }
}
