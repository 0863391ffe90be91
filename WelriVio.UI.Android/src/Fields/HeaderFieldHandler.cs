using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.Utility;

namespace WelriVio.UI.Fields
{
	/// <summary>
	/// Represents the Android renderer for the header field.
	/// </summary>
	internal class HeaderFieldHandler : FieldTypeHandler
	{
		private readonly TextView _textView;

		/// <summary>
		/// Initializes an instance of <see cref="HeaderFieldHandler"/>.
		/// </summary>
		/// <param name="context">An <see cref="Android.Content.Context"/> object.</param>
		/// <param name="field">The field associated with this field handler.</param>
		public HeaderFieldHandler(Context context, Field field) : base(context, field)
		{
			// Forcing the label above is the default; the header's own text is the value shown
			// below the divider.
			LabelLocation = LabelLocation.Top;

			// Container view
			var containerView = new LinearLayout(context)
			{
				Orientation = Android.Widget.Orientation.Vertical,
				LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
			};

			// Allow the divider to be drawn outside the bounds of the content view
			containerView.SetClipChildren(false);
			// Both clip settings must be off, or the negative divider margins would be cut off at
			// the container's padding or bounds.
			containerView.SetClipToPadding(false);

			// DividerView
			const int horizontalDividerOutset = -10;
			// The divider uses a negative margin of 10 dp on each side, converted to pixels, so it
			// reaches past the content edges. For example, at density 2.0 this is -20 px per side.
			var outset = (int)(DisplayHelper.ConvertDpToPixel(horizontalDividerOutset, context));
			var dividerView = new ImageView(context, null, 0, Resource.Style.FieldStyle_HeaderDividerView)
			{
				LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
				{
					MarginStart = outset,
					MarginEnd = outset
				}
			};
			// The divider is added before the text, so it is drawn above the header text in the
			// vertical layout.
			containerView.AddView(dividerView);

			// TextView
			_textView = new TextView(context, null, Resource.Attribute.weltadorFormHeaderStyle);
			_textView.SetAutomationIdentifier(AutomationIdentifiers.Field(field));
			_textView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			containerView.AddView(_textView);
			SetContentView(containerView);

			// Initialize
			OnFieldValueChanged();
		}

		/// <inheritdoc/>
		public override void OnFieldValueChanged()
		{
			base.OnFieldValueChanged();

			var value = Field.Value;
			// A null value shows as empty text. Any other value is shown through its ToString.
			_textView.Text = value is null ? string.Empty : value.ToString();
		}
	}
}
