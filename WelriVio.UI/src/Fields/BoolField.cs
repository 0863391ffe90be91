/*
 * Translates between a three-state bool and whatever the data stores: the Value getter maps the
 * stored TrueValue and FalseValue to true and false, the setter maps them back, and FormatValue
 * and GetLabel turn either form into the field's labels or the shared Yes, No and Not set texts.
 * Changing either stored value re-announces Value, as the same data now reads differently.
 */
using WelriVio.UI.Properties;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// A yes/no field. Value reads as true, false or null; the data may store other values for
    /// true and false (TrueValue, FalseValue), which are written back in their place.
    /// </summary>
    public class BoolField : Field
    {
        /// <summary>
        /// Null labels fall back to the shared resource texts in GetLabel.
        /// </summary>
        private string _trueLabel;
        private string _falseLabel;
        /// <summary>
        /// With these defaults plain bool data reads unchanged.
        /// </summary>
        private object _trueValue = true;
        private object _falseValue = false;

        public BoolField()
        {
            FieldType = "BoolField";
        }

        public string TrueLabel
        {
            get => _trueLabel;
            set => SetProperty(ref _trueLabel, value);
        }

        public string FalseLabel
        {
            get => _falseLabel;
            set => SetProperty(ref _falseLabel, value);
        }

        public object TrueValue
        {
            get => _trueValue;
            set
            {
                if (SetProperty(ref _trueValue, value))
                {
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        public object FalseValue
        {
            get => _falseValue;
            set
            {
                if (SetProperty(ref _falseValue, value))
                {
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        public override object Value
        {
            get
            {
                var value = base.Value;
                if (value == null)
                {
                    return null;
                }

                // object.Equals needs matching types: with TrueValue "Y" a stored "Y" reads as
                // true, but a stored int 1 does not match a TrueValue of long 1.
                if (Equals(value, TrueValue))
                {
                    return true;
                }

                if (Equals(value, FalseValue))
                {
                    return false;
                }

                // A bool matching neither mapping comes back as is; any other value, e.g. "X" when
                // the values are "Y" and "N", reads as null.
                return value as bool?;
            }
            set
            {
                switch (value)
                {
                    // The constant pattern matches only a boxed bool, so null and every other
                    // value are stored unchanged.
                    case true:
                        base.Value = TrueValue;
                        break;
                    case false:
                        base.Value = FalseValue;
                        break;
                    default:
                        base.Value = value;
                        break;
                }
            }
        }

        public override string FormatValue(object value)
        {
            if (value == null)
            {
                // Field.FormatValue returns an empty string for null.
                return base.FormatValue(null);
            }

            if (value is bool flag)
            {
                return GetLabel(this, flag);
            }

            return Equals(value, TrueValue) ? GetLabel(this, true) : Equals(value, FalseValue) ? GetLabel(this, false) : base.FormatValue(value);
        }

        /// <summary>
        /// The text shown for a value of a yes/no field: its own labels when it has them.
        /// </summary>
        public static string GetLabel(Field field, bool? value)
        {
            // Any field may be passed; one that is not a BoolField, or has no label of its own,
            // gets the shared resource text.
            var boolField = field as BoolField;
            switch (value)
            {
                case true:
                    return boolField?.TrueLabel ?? Resources.Yes;
                case false:
                    return boolField?.FalseLabel ?? Resources.No;
                default:
                    return Resources.NotSet;
            }
        }
    }
}
