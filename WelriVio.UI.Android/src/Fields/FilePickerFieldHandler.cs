/*
 * Shows a file picker field by hosting one picker control inside a linear layout. The constructor
 * builds the layout, runs the value-change hook, then adds a control. A multi-file control is used
 * for an array value type and a single-file control otherwise. When the field's value type
 * changes, the control is rebuilt.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.Utility;
using Activity = Android.App.Activity;
using View = Android.Views.View;

namespace WelriVio.UI.Fields
{
	/// <summary>
	/// Represents the Android renderer for the File Picker Field field.
	/// </summary>
	internal class FilePickerFieldHandler : FieldTypeHandler
	{
		private Context _context;
		private readonly FilePickerField _field;
		private readonly LinearLayout _contentView;

		/// <summary>
		/// Initializes an instance of <see cref="FilePickerFieldHandler"/>.
		/// </summary>
		/// <param name="context">An <see cref="Android.Content.Context"/> object.</param>
		/// <param name="field">The field associated with this field handler.</param>
		public FilePickerFieldHandler(Context context, FilePickerField field) : base(context, field)
		{
			_context = context;
			_field = field;

			// Content
			_contentView = new LinearLayout(context);
			_contentView.SetPaddingDp(top: 8, bottom: 4);
			SetContentView(_contentView);

			// Initialize
			OnFieldValueChanged();
			// This must come after _contentView is created, because the layout is the container
			// the control is added to.
			UpdateContentView();
		}

		/// <inheritdoc/>
		public override void OnFieldPropertyChanged(string propertyName)
		{
			base.OnFieldPropertyChanged(propertyName);

			// Only value type changes swap the control, and all other properties are left to the
			// base handler.
			if (propertyName == nameof(FilePickerField.ValueType))
				UpdateContentView();
		}

		private void UpdateContentView()
		{
			// Clearing first keeps exactly one control hosted after each rebuild.
			_contentView.RemoveAllViews();

			// Only PickedFileArray selects the multi-file control, and every other value type
			// falls through to the single-file control.
			if (_field.ValueType == FilePickerValueType.PickedFileArray)
			{
				_contentView.AddView(new MultiFilePickerControlView(_context, _field)
				{
					LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
				});
			}
			else
			{
				_contentView.AddView(new FilePickerControlView(_context, _field)
				{
					LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
				});
			}
		}
	}
}
