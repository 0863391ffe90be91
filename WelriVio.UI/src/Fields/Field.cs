using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using WelriVio.UI.Controls;
using WelriVio.UI.Observables;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// One value on a form. The value is read from and written to a property of the data context
    /// the field is bound to (SetBinding), or kept by the field when it is not bound. Whether it
    /// may be edited follows from Editability and the form's edit state; the profile may make the
    /// field read-only or required on top of what the code sets.
    /// </summary>
    public abstract class Field : ObservableBase
    {
        private string _id;
        private string _name;
        private string _label;
        private bool _showLabel = true;
        private string _designerName;
        private string _fieldType;
        private ItemGroup _group;
        private int _row = -1;
        private int _column = -1;
        private SizeHint _sizeHint;
        private bool _isVisible = true;
        private bool _isRequired;
        private bool _isReadOnly;
        private FieldEditability _editability = FieldEditability.InsertingOrUpdating;
        private FieldEditState _editState = FieldEditState.Update;
        private bool? _profileIsReadOnly;
        private bool? _profileIsRequired;
        private bool _isValid = true;
        private bool _deferValidation;
        private bool _validationPending;
        private bool _isFocused;
        private string _stringFormat;
        private IBindValueConverter _converter;
        private bool _hasValue;
        private bool _allowContentAction;
        private ICommand _designCommand;
        private IEnumerable<object> _hiddenValues;
        private PathObserver _binding;
        private object _localValue;

        protected Field()
        {
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        /// <summary>
        /// Raised when the form asks for this field to get the focus.
        /// </summary>
        public event EventHandler FocusRequested;

        /// <summary>
        /// Raised when the user is done with the field's editor.
        /// </summary>
        public event EventHandler InteractionFinished;

        public event EventHandler<TextScannedEventArgs> TextScanned;

        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public string Name
        {
            get => _name;
            set
            {
                if (SetProperty(ref _name, value))
                {
                    if (_designerName == null)
                    {
                        OnPropertyChanged(nameof(DesignerName));
                    }

                    if (_label == null)
                    {
                        OnPropertyChanged(nameof(Label));
                    }
                }
            }
        }

        /// <summary>
        /// The caption shown with the field; the name unless set.
        /// </summary>
        public string Label
        {
            get => _label ?? Name;
            set => SetProperty(ref _label, value);
        }

        public bool ShowLabel
        {
            get => _showLabel;
            set => SetProperty(ref _showLabel, value);
        }

        /// <summary>
        /// The name the form designer lists the field under; the name unless set.
        /// </summary>
        public string DesignerName
        {
            get => _designerName ?? Name;
            set => SetProperty(ref _designerName, value);
        }

        /// <summary>
        /// The kind of editor the field is shown with.
        /// </summary>
        public string FieldType
        {
            get => _fieldType;
            protected set => SetProperty(ref _fieldType, value);
        }

        public ItemGroup Group
        {
            get => _group;
            set => SetProperty(ref _group, value);
        }

        /// <summary>
        /// Position in the form's current layout; -1 when the layout does not show the field.
        /// </summary>
        public int Row
        {
            get => _row;
            set => SetProperty(ref _row, value);
        }

        public int Column
        {
            get => _column;
            set => SetProperty(ref _column, value);
        }

        public SizeHint SizeHint
        {
            get => _sizeHint;
            set => SetProperty(ref _sizeHint, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool IsRequired
        {
            get => _isRequired;
            set
            {
                if (SetProperty(ref _isRequired, value))
                {
                    OnPropertyChanged(nameof(ActualIsRequired));
                }
            }
        }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                if (SetProperty(ref _isReadOnly, value))
                {
                    OnPropertyChanged(nameof(ActualIsReadOnly));
                }
            }
        }

        /// <summary>
        /// In which edit states of the form the field may be edited.
        /// </summary>
        public FieldEditability Editability
        {
            get => _editability;
            set
            {
                if (SetProperty(ref _editability, value))
                {
                    OnPropertyChanged(nameof(ActualIsReadOnly));
                }
            }
        }

        /// <summary>
        /// The edit state of the form the field is on.
        /// </summary>
        public FieldEditState EditState
        {
            get => _editState;
            set
            {
                if (SetProperty(ref _editState, value))
                {
                    OnPropertyChanged(nameof(ActualIsReadOnly));
                }
            }
        }

        /// <summary>
        /// Read-only as set in the user's profile by the form designer; null when not set.
        /// </summary>
        public bool? ProfileIsReadOnly
        {
            get => _profileIsReadOnly;
            set
            {
                if (SetProperty(ref _profileIsReadOnly, value))
                {
                    OnPropertyChanged(nameof(ActualIsReadOnly));
                }
            }
        }

        /// <summary>
        /// Required as set in the user's profile by the form designer; null when not set.
        /// </summary>
        public bool? ProfileIsRequired
        {
            get => _profileIsRequired;
            set
            {
                if (SetProperty(ref _profileIsRequired, value))
                {
                    OnPropertyChanged(nameof(ActualIsRequired));
                }
            }
        }

        /// <summary>
        /// True when the field may not be edited now: it is read-only by code or profile, or its
        /// editability does not include the form's edit state.
        /// </summary>
        public bool ActualIsReadOnly
        {
            get
            {
                if (IsReadOnly || ProfileIsReadOnly == true)
                {
                    return true;
                }

                switch (EditState)
                {
                    case FieldEditState.Insert:
                        return (Editability & FieldEditability.Inserting) == 0;
                    case FieldEditState.Update:
                        return (Editability & FieldEditability.Updating) == 0;
                    default:
                        return true;
                }
            }
        }

        public bool ActualIsRequired => IsRequired || ProfileIsRequired == true;

        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }

        public ObservableCollection<string> ValidationMessages { get; } = new ObservableCollection<string>();

        /// <summary>
        /// While set, e.g. while the user is typing, a change of the value leaves the validation
        /// state alone; it is cleared once this is reset.
        /// </summary>
        public bool DeferValidation
        {
            get => _deferValidation;
            set
            {
                if (SetProperty(ref _deferValidation, value) && !value && _validationPending)
                {
                    _validationPending = false;
                    ClearValidation();
                }
            }
        }

        public bool IsFocused
        {
            get => _isFocused;
            set => SetProperty(ref _isFocused, value);
        }

        /// <summary>
        /// A .NET format string the value is shown with.
        /// </summary>
        public string StringFormat
        {
            get => _stringFormat;
            set => SetProperty(ref _stringFormat, value);
        }

        /// <summary>
        /// Converts between the bound data and the field's value, both ways.
        /// </summary>
        public IBindValueConverter Converter
        {
            get => _converter;
            set
            {
                if (SetProperty(ref _converter, value))
                {
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        /// <summary>
        /// Values shown as empty.
        /// </summary>
        public IEnumerable<object> HiddenValues
        {
            get => _hiddenValues;
            set => SetProperty(ref _hiddenValues, value);
        }

        /// <summary>
        /// Whether the value may be acted on, e.g. a phone number dialled or a link opened.
        /// </summary>
        public bool AllowContentAction
        {
            get => _allowContentAction;
            protected set => SetProperty(ref _allowContentAction, value);
        }

        /// <summary>
        /// Opens the designer for what the field shows, when it has one.
        /// </summary>
        public ICommand DesignCommand
        {
            get => _designCommand;
            set => SetProperty(ref _designCommand, value);
        }

        /// <summary>
        /// The bound property's value, or the field's own when it is not bound.
        /// </summary>
        public virtual object Value
        {
            get => Convert(RawValue);
            set
            {
                if (_converter != null)
                {
                    value = _converter.ConvertBack(value, typeof(object), null, CultureInfo.CurrentUICulture.Name);
                }

                if (_binding != null)
                {
                    _binding.Value = value;
                    return;
                }

                var oldValue = _localValue;
                _localValue = value;
                if (!Equals(oldValue, value))
                {
                    OnValueChanged(ValueChangedSource.Observer, Convert(oldValue), Convert(value));
                }
            }
        }

        private object RawValue => _binding != null ? _binding.Value : _localValue;

        public virtual bool HasValue
        {
            get => _hasValue;
            protected set => SetProperty(ref _hasValue, value);
        }

        /// <summary>
        /// Binds Value to the property at the dotted path on the data context.
        /// </summary>
        public void SetBinding(object dataContext, string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            var oldValue = Value;
            if (_binding != null)
            {
                _binding.ValueChanged -= Binding_ValueChanged;
                _binding.Dispose();
            }

            _binding = new PathObserver(path, BindMode.TwoWay);
            _binding.Source = dataContext;
            _binding.ValueChanged += Binding_ValueChanged;
            if (!Equals(oldValue, Value))
            {
                OnValueChanged(ValueChangedSource.Source, oldValue, Value);
            }
            else
            {
                UpdateHasValue();
            }
        }

        /// <summary>
        /// Re-reads the bound value, so that a data context changed without notice is shown.
        /// </summary>
        protected void EnsureValueBinding()
        {
            _binding?.Refresh();
        }

        /// <summary>
        /// The value as text: empty for null and for hidden values.
        /// </summary>
        public virtual string FormatValue(object value)
        {
            if (value == null || (HiddenValues != null && HiddenValues.Contains(value)))
            {
                return string.Empty;
            }

            switch (value)
            {
                case string text:
                    return text;
                case ISelectableItem item:
                    return item.Label;
                case IEnumerable<object> items:
                    // A multiple selection: each item's text, as the UWP's MultiSelectToStringConverter.
                    return string.Join("; ", items.Select(FormatValue));
                case IFormattable formattable:
                    return formattable.ToString(StringFormat, CultureInfo.CurrentCulture);
                default:
                    return value.ToString();
            }
        }

        public void RequestFocus()
        {
            FocusRequested?.Invoke(this, EventArgs.Empty);
        }

        public void NotifyInteractionFinished()
        {
            InteractionFinished?.Invoke(this, EventArgs.Empty);
        }

        public void NotifyTextScanned(string text)
        {
            TextScanned?.Invoke(this, new TextScannedEventArgs(text));
        }

        /// <summary>
        /// Called after the value changed, from the data (Source) or through the field
        /// (Observer). A change made through the field clears its validation messages.
        /// </summary>
        protected virtual void OnValueChanged(ValueChangedSource source, object oldValue, object newValue)
        {
            UpdateHasValue();
            if (source == ValueChangedSource.Observer && !IsValid)
            {
                if (DeferValidation)
                {
                    _validationPending = true;
                }
                else
                {
                    ClearValidation();
                }
            }

            OnPropertyChanged(nameof(Value));
            ValueChanged?.Invoke(this, new ValueChangedEventArgs(source, oldValue, newValue));
        }

        private void Binding_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            OnValueChanged(e.Source, Convert(e.OldValue), Convert(e.NewValue));
        }

        private object Convert(object rawValue)
        {
            return _converter == null ? rawValue : _converter.Convert(rawValue, typeof(object), null, CultureInfo.CurrentUICulture.Name);
        }

        private void ClearValidation()
        {
            ValidationMessages.Clear();
            IsValid = true;
        }

        private void UpdateHasValue()
        {
            var value = RawValue;
            HasValue = value != null && !(value is string text && text.Length == 0) && !(value is ICollection collection && collection.Count == 0);
        }

        public override string ToString()
        {
            return Name ?? Id;
        }
    }
}
