using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Widget;

namespace WelriVio.UI.Fields
{
	/// <summary>
	/// Represents the Android renderer for the Hyperlink field.
	/// </summary>
	internal class HyperlinkFieldHandler : CommandHandlerBase
	{
		/// <summary>
		/// Initializes an instance of <see cref="HyperlinkFieldHandler"/>.
		/// </summary>
		/// <param name="context">An <see cref="Android.Content.Context"/> object.</param>
		/// <param name="field">The field associated with this field handler.</param>
		public HyperlinkFieldHandler(Context context, Field field) : base(context, field)
		{
			// Initialize
			OnFieldValueChanged();
			// Clickability and colour are set once here from the current CanExecute. After that
			// they change only through property notifications.
			UpdateClickability();
			UpdateHyperlinkTextColor();
		}

		/// <inheritdoc/>
		public override void OnFieldPropertyChanged(string propertyName)
		{
			base.OnFieldPropertyChanged(propertyName);

			// A change to BackingValue re-runs the full value refresh, so the displayed text
			// follows the underlying value.
			if (propertyName == nameof(LookupField.BackingValue))
				OnFieldValueChanged();
			else if (propertyName == nameof(CommandField.CanExecute))
			{
				// CanExecute affects both whether the link can be clicked and its text colour, so
				// the two are always updated together.
				UpdateClickability();
				UpdateHyperlinkTextColor();
			}
		}

		/// <inheritdoc/>
		public override void OnFieldValueChanged()
		{
			base.OnFieldValueChanged();

			UpdateFieldValue();
		}
	}
}
