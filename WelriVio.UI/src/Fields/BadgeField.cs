/*
 * Field that shows an optional badge. The badge text is refreshed from the field value when a
 * badge is set and after each value change, and non-empty badge text replaces the normal
 * formatting.
 */
using WelriVio.UI.Controls;
using WelriVio.UI.Observables;

namespace WelriVio.UI.Fields
{
    public class BadgeField : Field
    {
        public Badge Badge
        {
            get => _badge;
            // Text is refreshed only when the reference actually changes and the new badge is not
            // null.
            set { if (SetProperty(ref _badge, value) && value != null) value.UpdateTextFromValue(Value); }
        }

        private Badge _badge;

        public BadgeField() : base()
        {
            FieldType = "BadgeField";
        }

        protected override void OnValueChanged(ValueChangedSource source, object oldValue, object newValue)
        {
            base.OnValueChanged(source, oldValue, newValue);
            Badge?.UpdateTextFromValue(Value);
        }

        public override string FormatValue(object value)
        {
            if (Badge != null && !string.IsNullOrEmpty(Badge.Text))
            {
                return Badge.Text;
            }

            return base.FormatValue(value);
        }
    }
}
