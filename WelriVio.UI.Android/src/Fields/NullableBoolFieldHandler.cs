/*
 * Edits a three-state boolean field with three radio buttons for null, false and true. Checking a
 * button writes the matching value to the field, and field value changes check the matching
 * button. The read-only flag enables or disables the group and its buttons.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;

namespace WelriVio.UI.Fields
{
    internal class NullableBoolFieldHandler : FieldTypeHandler
    {
        private Context _context;
        private AppCompatRadioButton _rbTrue;
        private AppCompatRadioButton _rbFalse;
        private AppCompatRadioButton _rbNull;
        private RadioGroup _control;

        public new RadioGroup View
        {
            get
            {
                return (RadioGroup)base.View;
            }
        }

        public NullableBoolFieldHandler(Context context, Field field)
            : base(context, field)
        {
            _context = context;

            _control = new RadioGroup(context)
            {
                Orientation = Android.Widget.Orientation.Horizontal,
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1)
            };

            _rbNull = new AppCompatRadioButton(context, null, Resource.Attribute.fieldRadioButtonStyle)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1)
            };

            _rbFalse = new AppCompatRadioButton(context, null, Resource.Attribute.fieldRadioButtonStyle)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1)
            };

            _rbTrue = new AppCompatRadioButton(context, null, Resource.Attribute.fieldRadioButtonStyle)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1)
            };


            SetContentView(_control);
            // The buttons are added only later in UpdateOptions, so this call finds no radio
            // children yet. For a read-only field they are disabled one by one below.
            SetViewEnabled(!Field.ActualIsReadOnly);

            if (Field.ActualIsReadOnly)
            {
                _rbTrue.Enabled = false;
                _rbFalse.Enabled = false;
                _rbNull.Enabled = false;
            }

            UpdateOptions();

        }

        public override void OnFieldPropertyChanged(string propertyName)
        {
            base.OnFieldPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(Field.ActualIsReadOnly):
                    SetViewEnabled(!Field.ActualIsReadOnly);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the group in the order null, false, true, with labels from BoolField.GetLabel
        /// and fixed ids 1, 2 and 3. Control_ValueChanged relies on those ids, and the final
        /// OnFieldValueChanged checks the button for the current value.
        /// </summary>
        private void UpdateOptions()
        {
            View.RemoveAllViews();

            _rbNull.Id = 1;
            _rbNull.SetText(BoolField.GetLabel(Field, null), null);

            _rbFalse.Id = 2;
            _rbFalse.SetText(BoolField.GetLabel(Field, false), null);

            //if true
            _rbTrue.Id = 3;
            _rbTrue.SetText(BoolField.GetLabel(Field, true), null);

            View.AddView(_rbNull);
            View.AddView(_rbFalse);
            View.AddView(_rbTrue);
            OnFieldValueChanged();
        }

        /// <summary>
        /// Enables or disables the group and every RadioButton child of _control.
        /// </summary>
        private void SetViewEnabled(bool val)
        {
            View.Enabled = val;
            for (int i = 0; i < _control.ChildCount; i++)
            {
                if (_control.GetChildAt(i) is RadioButton)
                {
                    _control.GetChildAt(i).Enabled = val;
                }
            }
        }

        public override void OnFieldValueChanged()
        {
            base.OnFieldValueChanged();

            // Only a boxed true or false checks those buttons; null and any other value check the
            // null button.
            object value = Field.Value;
            if (object.Equals(value, true))
            {
                _rbTrue.Checked = true;
            }
            else if (object.Equals(value, false))
            {
                _rbFalse.Checked = true;
            }
            else
            {
                _rbNull.Checked = true;
            }
        }

        protected override void OnAttachEvents()
        {
            base.OnAttachEvents();
            View.CheckedChange += Control_ValueChanged;
        }

        private void Control_ValueChanged(object sender, System.EventArgs e)
        {
            // OnClick runs before the value is written.
            OnClick();
            // Ids 2 and 3 map to false and true; id 1, or any other id such as -1 when no button
            // is checked, sets the field to null.
            switch (View.CheckedRadioButtonId)
            {
                case 2: Field.Value = false; break;
                case 3: Field.Value = true; break;
                default: Field.Value = null; break;
            }
        }

        protected override void OnDetachEvents()
        {
            base.OnDetachEvents();
            View.CheckedChange -= Control_ValueChanged;
        }
    }
}
