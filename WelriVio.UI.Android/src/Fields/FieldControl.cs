/*
 * Hosts one form field. A row holds the field's label and the view built for its type, and a text
 * view for validation messages sits below it. Assigning Field drops the previous field's
 * subscriptions and handler, then picks a handler by the field's type. It lays out the row by the
 * handler's label location and refreshes the label and messages. Later label and validation
 * changes arrive through the field's PropertyChanged event and its ValidationMessages collection,
 * and disposal assigns null to release all of it.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// One field of a form: its label, the view its FieldTypeHandler gives and its validation
    /// messages.
    /// </summary>
    public class FieldControl : LinearLayout
    {
        private readonly TextView _label;
        private readonly LinearLayout _row;
        private readonly TextView _validation;
        private Field _field;
        private FieldTypeHandler _handler;
        /// <summary>
        /// Lets the host hide the label even when the field would show it.
        /// </summary>
        private bool _showLabel = true;

        public FieldControl(Context context) : base(context)
        {
            Orientation = Android.Widget.Orientation.Vertical;
            _row = new LinearLayout(context);
            _label = new TextView(context);
            // Stays hidden until there is a message to show.
            _validation = new TextView(context) { Visibility = ViewStates.Gone };
            _validation.SetTextColor(Color.Rgb(196, 0, 0));
            // The label is placed inside the row later, once the handler's label location is
            // known.
            AddView(_row, new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            AddView(_validation, new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
        }

        public bool ShowLabel
        {
            get => _showLabel;
            set
            {
                _showLabel = value;
                UpdateLabel();
            }
        }

        public FieldTypeHandler Handler => _handler;

        public Field Field
        {
            get => _field;
            set
            {
                // Assigning the same field again does nothing, so the handler is not rebuilt.
                if (_field == value)
                    return;
                if (_field != null)
                {
                    _field.PropertyChanged -= Field_PropertyChanged;
                    _field.ValidationMessages.CollectionChanged -= ValidationMessages_CollectionChanged;
                }
                // The views are removed and the handler disposed before the new field is stored,
                // so assigning null leaves an empty row.
                _row.RemoveAllViews();
                _handler?.Dispose();
                _handler = null;
                _field = value;
                if (_field == null)
                    return;
                _field.PropertyChanged += Field_PropertyChanged;
                _field.ValidationMessages.CollectionChanged += ValidationMessages_CollectionChanged;
                _handler = CreateHandler(Context, _field);
                _handler.SetAutomationIdentifier(AutomationIdentifiers.Field(_field));
                // Left puts the label and the view side by side; any other location stacks them.
                _row.Orientation = _handler.LabelLocation == LabelLocation.Left ? Android.Widget.Orientation.Horizontal : Android.Widget.Orientation.Vertical;
                _row.AddView(_label, new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
                // A weight of 1 lets the field's view take the room left beside or below the
                // label.
                _row.AddView(_handler, new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1));
                UpdateLabel();
                UpdateValidation();
            }
        }

        /// <summary>
        /// The handler for the kind of field; a field of no known kind is shown as text.
        /// </summary>
        internal static FieldTypeHandler CreateHandler(Context context, Field field)
        {
            // Cases are tried from top to bottom, so a field that matches several types gets the
            // first handler listed. Date, time and date-time fields share one handler and differ
            // only in their mode flags.
            switch (field)
            {
                case HeaderField _: return new HeaderFieldHandler(context, field);
                case AddressField _: return new AddressFieldHandler(context, field);
                case BadgeField _: return new BadgeFieldHandler(context, field);
                case LookupField _: return new LookupFieldHandler(context, field);
                case HyperlinkField _: return new HyperlinkFieldHandler(context, field);
                case CommandField _: return new CommandFieldHandler(context, field);
                case FilePickerField filePicker: return new FilePickerFieldHandler(context, filePicker);
                case ComboMultiSelectField _: return new ComboMultiSelectFieldHandler(context, field);
                case SelectionField _: return new ComboFieldHandler(context, field);
                case BoolField _: return new NullableBoolFieldHandler(context, field);
                case DateField _: return new DateTimeFieldHandler(context, field, DateTimeFieldMode.Date);
                case TimeField _: return new DateTimeFieldHandler(context, field, DateTimeFieldMode.Time);
                case DateTimeField _: return new DateTimeFieldHandler(context, field, DateTimeFieldMode.Date | DateTimeFieldMode.Time);
                case LargeTextEdit _: return new LargeTextHandler(context, field);
                case IntField _: return new IntHandler(context, field);
                case LongField _: return new LongHandler(context, field);
                case DoubleField _: return new DoubleFieldHandler(context, field);
                default: return new EntryFieldHandler(context, field);
            }
        }

        private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Field.Name):
                case nameof(Field.Label):
                case nameof(Field.ShowLabel):
                case nameof(Field.ActualIsRequired):
                case nameof(Field.IsRequired):
                    // Each of these properties can change the label's text or whether it shows.
                    UpdateLabel();
                    break;
                case nameof(Field.IsValid):
                    UpdateValidation();
                    break;
            }
        }

        private void ValidationMessages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateValidation();

        private void UpdateLabel()
        {
            if (_field == null)
                return;
            // The label shows only when the control, the field and the handler all allow it and
            // there is text. For example, an empty label stays hidden even when ShowLabel is set.
            var visible = _showLabel && _field.ShowLabel && _handler.LabelLocation != LabelLocation.None && !string.IsNullOrEmpty(_field.Label);
            // Required fields get a trailing marker, so "Name" shows as "Name *".
            _label.Text = _field.ActualIsRequired ? _field.Label + " *" : _field.Label;
            _label.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }

        private void UpdateValidation()
        {
            var messages = _field?.ValidationMessages.ToArray() ?? new string[0];
            // Messages go one per line, so two messages make two lines.
            _validation.Text = string.Join("\n", messages);
            // Shown only for an invalid field that has messages. A valid field keeps its old text,
            // but hidden.
            _validation.Visibility = _field != null && !_field.IsValid && messages.Length > 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        protected override void Dispose(bool disposing)
        {
            // Assigning null unsubscribes from the field and disposes the handler.
            if (disposing)
                Field = null;
            base.Dispose(disposing);
        }
    }
}
