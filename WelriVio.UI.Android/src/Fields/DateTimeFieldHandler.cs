/*
 * Shows the field's formatted value in an edit-text-styled TextView. On tap it opens a date, time
 * or combined picker dialog, chosen by the mode given at construction and handed the field itself.
 * The text follows each value change through OnFieldValueChanged.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// A date, time or date-and-time field: shows the value and opens the matching picker when
    /// tapped.
    /// </summary>
    internal class DateTimeFieldHandler : FieldTypeHandler
    {
        /// <summary>
        /// Tag under which the picker fragment is added to the fragment manager.
        /// </summary>
        private const string PickerTag = "DATE_TIME_PICKER";
        private readonly DateTimeFieldMode _mode;

        public DateTimeFieldHandler(Context context, Field field, DateTimeFieldMode mode) : base(context, field)
        {
            _mode = mode;
            IsClickable = true;
            SetContentView(new TextView(context, null, Resource.Attribute.editTextStyle)
            {
                LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            });
            // Fills the text with the value the field already holds.
            OnFieldValueChanged();
        }

        public new TextView View => (TextView)base.View;

        public override void OnFieldValueChanged()
        {
            base.OnFieldValueChanged();
            // An empty field shows no text.
            View.Text = Field.HasValue ? Field.FormatValue(Field.Value) : null;
        }

        public override void OnClick()
        {
            base.OnClick();
            // The picker needs an AppCompatActivity's support fragment manager, so a tap does
            // nothing without one or when the field is read-only.
            if (Field.ActualIsReadOnly || !(Context.GetCurrentActivity() is AppCompatActivity activity))
                return;
            AndroidX.Fragment.App.DialogFragment picker;
            switch (_mode)
            {
                case DateTimeFieldMode.Date:
                    picker = new DatePickerFragment(Field);
                    break;
                case DateTimeFieldMode.Time:
                    picker = new TimePickerFragment(Field);
                    break;
                // Any mode other than Date or Time gets the combined picker.
                default:
                    picker = new DateTimePickerFragment(Field);
                    break;
            }
            picker.Show(activity.SupportFragmentManager, PickerTag);
        }
    }
}
