using WelriVio.UI.Icons;
using WelriVio.UI.Summaries;
using System.Linq;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// Represents a field that provides a custom control with a lookup-like action, such as a hover-button that
    /// "opens" a lookup dialog.
    /// </summary>
    public class LookupField : CommandField
    {
        /// <summary>
        /// Initializes a new lookup field.
        /// </summary>
        public LookupField()
        {
            FieldType = nameof(LookupField);
            Icon = IconUtils.Search;
        }

        private SummaryDef _summaryDef;
        /// <summary>
        /// Gets or sets the summary definition associated with this lookup field. This can be used by custom controls.
        /// </summary>
        public SummaryDef SummaryDef
        {
            get => _summaryDef;
            set
            {
                // Only a different instance raises a change notification.
                if (ReferenceEquals(_summaryDef, value))
                {
                    return;
                }

                _summaryDef = value;
                OnPropertyChanged(nameof(SummaryDef));
            }
        }

        private Field _backingField;
        /// <summary>
        /// Gets or sets the "target" field for this lookup field. The idea here is that the 
        /// value of this field can affect the value of the target field. For example, a text box and a hyperlink control.
        /// </summary>
        public Field BackingField
        {
            get => _backingField;
            set
            {
                if (ReferenceEquals(_backingField, value))
                {
                    return;
                }

                // Unsubscribe from the old field first, so it no longer raises notifications here
                // after being replaced.
                if (_backingField != null)
                {
                    _backingField.PropertyChanged -= BackingField_PropertyChanged;
                }
                _backingField = value;
                if (_backingField != null)
                {
                    _backingField.PropertyChanged += BackingField_PropertyChanged;
                }
                OnPropertyChanged(nameof(BackingField));
                // HasValue and BackingValue depend on the backing field only while this field has
                // no value of its own, so they are only announced then.
                if (base.HasValue == false)
                {
                    OnPropertyChanged(nameof(HasValue));
                    OnPropertyChanged(nameof(BackingValue));
                }
            }
        }

        // ********** Field overrides begin **********
        private bool _hasValue;
        /// <summary>
        /// A lookup field is considered to have a value when the base Field has value, OR when the
        /// BackingField has a value.
        /// </summary>
        public override bool HasValue
        {
            get
            {
                // Caches the base value; a backing field's value never overwrites it.
                _hasValue = base.HasValue;
                if (_hasValue == false && BackingField != null && BackingField.HasValue)
                {
                    return true;
                }
                return _hasValue;
            }
            // Writes both the cache and the base property, so the two stay in step.
            protected set => base.HasValue = _hasValue = value;
        }
        // ********** Field overrides end **********

        /// <summary>
        /// A convenient way to get the backing field's value.
        /// </summary>
        public object BackingValue => BackingField?.Value;

        private void BackingField_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A backing field's HasValue change only matters while this field has no value of its
            // own.
            if (base.HasValue == false && e.PropertyName == nameof(HasValue))
            {
                OnPropertyChanged(nameof(HasValue));
            }
            if (e.PropertyName == nameof(Value))
            {
                OnPropertyChanged(nameof(BackingValue));
            }
        }

        // ********** overrides FormatValue, Field begin **********
        /// <summary>
        /// <inheritdoc cref="Field.FormatValue"/>
        /// 
        /// The lookup field will return data from the backing field if the backing field has a value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override string FormatValue(object value)
        {
            // When the backing field has a value, it wins over the value passed in.
            if (BackingField != null && BackingField.HasValue)
            {
                return BackingField.Value.ToString();
            }
            return base.FormatValue(value);
        }
        // ********** overrides FormatValue, Field end **********
    }
}
