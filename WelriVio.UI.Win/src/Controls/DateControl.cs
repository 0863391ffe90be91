/*
 * Shows a nullable date on a button-based control and lets the user pick or clear it. Pressing the
 * control opens a date picker flyout whose pick writes SelectedDate. Every SelectedDate change
 * goes through SelectedDateChangedCallback, then SetDate, which applies the template, raises
 * SelectedDateChanged and redraws the template's ValueDisplay text and ClearButton visibility. The
 * formatter used for that text is rebuilt by OnApplyTemplate and by DateFormatString changes, so
 * the display depends on which of these ran last.
 */
using Windows.Globalization;
using Windows.Globalization.DateTimeFormatting;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Carries the value SelectedDate or DateTimeValue changed to; a null NewDate means the value
    /// was cleared.
    /// </summary>
    public class SelectedDateChangedEventArgs : System.EventArgs
    {
        private readonly System.Nullable<System.DateTime> _newDate;

        public System.Nullable<System.DateTime> NewDate
        {
            get { return _newDate; }
        }

        public SelectedDateChangedEventArgs(System.Nullable<System.DateTime> newDate)
        {
            _newDate = newDate;
        }
    }

    [TemplatePart(Name = "ValueDisplay", Type = typeof(TextBlock))]
    [TemplatePart(Name = "ClearButton", Type = typeof(Button))]
    public partial class DateControl : Button
    {
        public event System.EventHandler<SelectedDateChangedEventArgs> SelectedDateChanged;
        /// <summary>
        /// Formatter used by UpdateValueDisplay. It stays null until OnApplyTemplate or a non-empty
        /// DateFormatString change builds it.
        /// </summary>
        private DateTimeFormatter _dtfFormatterDateOnly;
        /// <summary>
        /// Taken from the user's settings; its two-letter code is passed as the language list when
        /// OnApplyTemplate builds the formatter.
        /// </summary>
        private GeographicRegion _region;
        private TextBlock ValueDisplay => (TextBlock)GetTemplateChild("ValueDisplay");
        private Button ClearButton => (Button)GetTemplateChild("ClearButton");

        public DateControl()
        {
            DefaultStyleKey = typeof(DateControl);
            _region = new GeographicRegion();

            // Pressing the control opens a date picker, which starts at the selected date.
            var picker = new DatePickerFlyout();
            // With no date selected, the picker opens on today.
            picker.Opening += (s, e) => picker.Date = SelectedDate ?? System.DateTime.Today;
            // Only the date part of the pick is stored, so SelectedDate set here always has a time
            // of midnight.
            picker.DatePicked += (s, e) => SelectedDate = e.NewDate.Date;
            Flyout = picker;
        }

        /// <summary>
        /// You can use the SelectedDate property
        /// to bind selected DateTime in this control
        /// </summary>
        public System.Nullable<System.DateTime> SelectedDate
        {
            get { return (System.Nullable<System.DateTime>) GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        /// <summary>
        /// Every change is routed to SelectedDateChangedCallback, which ignores assignments of an
        /// equal value.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register(
            "SelectedDate",
            typeof(object),
            typeof(DateControl),
            new PropertyMetadata(default(object), SelectedDateChangedCallback));

        public string DateFormatString
        {
            get { return (string)GetValue(DateFormatStringProperty); }
            set { SetValue(DateFormatStringProperty, value); }
        }

        public static readonly DependencyProperty DateFormatStringProperty = DependencyProperty.Register("DateFormatString", typeof(string), typeof(DateControl), new PropertyMetadata("day month.numeric year", OnDateFormatStringChanged));

        /// <summary>
        /// An empty or null new format falls back to the old value, so the formatter keeps the last
        /// non-empty pattern while the property itself holds the empty string. For example, setting
        /// "year" and then "" leaves the text formatted by "year".
        /// </summary>
        private static void OnDateFormatStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateControl dateControl = (DateControl)d;
            var newFormat = e.NewValue as string;

            if (!string.IsNullOrEmpty(newFormat))
            {
                dateControl.OnDateFormatStringChanged(newFormat);
                return;
            }

            var oldFormat = e.OldValue as string;
            dateControl.OnDateFormatStringChanged(oldFormat);
        }

        /// <summary>
        /// Builds the formatter without a language list, unlike OnApplyTemplate, which passes the
        /// region code; an empty format leaves the current formatter unchanged.
        /// </summary>
        private void OnDateFormatStringChanged(string format)
        {
            if (!string.IsNullOrEmpty(format))
            {
                _dtfFormatterDateOnly = new DateTimeFormatter(format);
            }
        }

        /// <summary>
        /// Nullable comparison treats two nulls, or two equal dates, as equal, so neither the event
        /// nor a redraw happens for them.
        /// </summary>
        private static void SelectedDateChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var oldValue = (System.Nullable<System.DateTime>) args.OldValue;
            var newValue = (System.Nullable<System.DateTime>) args.NewValue;
            
            if (newValue != oldValue)
            {
                DateControl dateControl = (DateControl)obj;
                dateControl.SetDate(newValue);
            }
        }

        /// <summary>
        /// ApplyTemplate runs first so ValueDisplay and ClearButton can be found even when the
        /// value is set before the control is loaded. Handlers of SelectedDateChanged run before
        /// the text is updated.
        /// </summary>
        private void SetDate(System.Nullable<System.DateTime> newValue)
        {
            ApplyTemplate();
            SelectedDateChanged?.Invoke(this, new SelectedDateChangedEventArgs(newValue));
            UpdateValueDisplay(newValue);
        }

        /// <summary>
        /// Identifies the IsRequired dependency property.
        /// </summary>
        public static readonly DependencyProperty IsRequiredProperty = DependencyProperty.Register(
            nameof(IsRequired),
            typeof(bool),
            typeof(DateControl),
            new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value that becomes the value of Is Required
        /// </summary>
        public bool IsRequired
        {
            get => (bool)GetValue(IsRequiredProperty);
            set
            {
                SetValue(IsRequiredProperty, value);
            }
        }

        /// <summary>
        /// Detaching before the base call and reattaching at the end keeps at most one Click
        /// subscription when the template is applied more than once.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            AddEvents(false);
            base.OnApplyTemplate();

            // The clear button is shown only when a date is set and the control is not required.
            if (ClearButton != null)
            {
                ClearButton.Visibility = SelectedDate.HasValue && !IsRequired ? Visibility.Visible : Visibility.Collapsed;
            }

            // The fallback pattern equals the property's default, so an empty DateFormatString
            // still gives a formatted display.
            if (!string.IsNullOrEmpty(DateFormatString))
            {
                _dtfFormatterDateOnly = new DateTimeFormatter(DateFormatString, new string[]
                     { _region.CodeTwoLetter });
            }
            else
            {
                _dtfFormatterDateOnly = new DateTimeFormatter("day month.numeric year", new string[]
                    { _region.CodeTwoLetter });
            }

            AddEvents(true);
        }

        /// <summary>
        /// Clears the currently selected date
        /// </summary>
        private void AddEvents(bool add)
        {
            // ClearButton looks up the template on each access, so it is read once here.
            var clearButton = ClearButton;
            if (clearButton == null)
                return;

            // Removing first means a repeated call with true never adds the handler twice;
            // removing a handler that was never added does nothing.
            clearButton.Click -= ClearButton_Click;
            if (add)
                clearButton.Click += ClearButton_Click;
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            ClearDate();
        }

        /// <summary>
        /// isNull forces an empty text even when a value is given; the method returns quietly while
        /// the template is missing.
        /// </summary>
        private void UpdateValueDisplay(System.Nullable<System.DateTime> dateValue, bool isNull = false)
        {
            if (ValueDisplay == null)
            {
                return;
            }
            
            if (!dateValue.HasValue || isNull)
            {
                ValueDisplay.Text = string.Empty;
            }
            else
            {
                System.DateTime date = dateValue.Value;
                // A value on the first day of DateTime.MinValue is shown with DateTime.ToString
                // instead of the formatter.
                if (date.Date == System.DateTime.MinValue)
                {
                    ValueDisplay.Text = date.ToString();
                }
                else
                {
                    ValueDisplay.Text =
                        _dtfFormatterDateOnly.Format(date); // Formats the Date part of the DateTimeOffset property
                }
            }

            // Visibility is read from SelectedDate, not from the argument, using the same rule as
            // OnApplyTemplate.
            if (ClearButton != null)
            {
                ClearButton.Visibility = SelectedDate.HasValue && !IsRequired ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Setting null runs SelectedDateChangedCallback and SetDate, which raise
        /// SelectedDateChanged with null and empty the text; the button's Click handler is detached
        /// while this runs.
        /// </summary>
        internal void ClearDate()
        {
            AddEvents(false);
            SelectedDate = null;
            AddEvents(true);
        }
    }
}
