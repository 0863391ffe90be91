/*
 * Edits a nullable date and time through a popup holding a DateControl for the date and a
 * CircularTimeControl for the time. Tapping a TextBlock in the control opens the popup, seeds the
 * value with the current minute if it is empty, and attaches handlers that merge each date or time
 * change into DateTimeValue through SetDateTimeValue. Each DateTimeValue change detaches those
 * handlers, pushes the value back into both parts and the display, reattaches them and raises
 * SelectedDateTimeChanged. Closing the popup restores a required value that was cleared, then
 * detaches the handlers.
 */
using WelriVio.UI.Resources;
using Windows.Foundation;
using Windows.Globalization;
using Windows.Globalization.DateTimeFormatting;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;

namespace WelriVio.UI.Controls
{
    [TemplatePart(Name = "DatePart", Type = typeof(DateControl))]
    [TemplatePart(Name = "TimePart", Type = typeof(CircularTimeControl))]
    [TemplatePart(Name = "ClearButton", Type = typeof(Button))]
    [TemplatePart(Name = "CloseButton", Type = typeof(Button))]
    [TemplatePart(Name = "PickerPopup", Type = typeof(Popup))]
    public sealed partial class DateTimeControl : Button
    {
        /// <summary>
        /// Raised by the static DateTimeValue callback after both parts and the display are
        /// updated, carrying the new value.
        /// </summary>
        public event System.EventHandler<SelectedDateChangedEventArgs> SelectedDateTimeChanged;
        private TextBlock ValueDisplay => (TextBlock)GetTemplateChild("ValueDisplay");
        /// <summary>
        /// Copy of DateTimeValue taken when the popup opens on a required control; Popup_Closed
        /// restores it if the value was cleared meanwhile.
        /// </summary>
        private System.Nullable<System.DateTime> _dtBackingDateTimeValue;
        private GeographicRegion _region;
        private DateControl DatePart => (DateControl)GetTemplateChild("DatePart");
        private CircularTimeControl TimePart => (CircularTimeControl)GetTemplateChild("TimePart");
        private Button ClearButton => (Button)GetTemplateChild("ClearButton");
        private Button CloseButton => (Button)GetTemplateChild("CloseButton");
        private Popup PickerPopup => (Popup)GetTemplateChild("PickerPopup");

        public DateTimeControl()
        {
            DefaultStyleKey = typeof(DateTimeControl);
            _region = new GeographicRegion();
            // The popup opens only when the tap starts on a TextBlock; taps on other parts of the
            // control do nothing here.
            Tapped += (s, e) => ShowAttachedFlyout(e.OriginalSource as FrameworkElement);
        }

        #region DateTimeFormatString

        public string DateTimeFormatString
        {
            get { return (string)GetValue(DateTimeFormatStringProperty); }
            set { SetValue(DateTimeFormatStringProperty, value); }
        }

        public static readonly DependencyProperty DateTimeFormatStringProperty = DependencyProperty.Register("DateTimeFormatString", typeof(string), typeof(DateTimeControl), new PropertyMetadata("day month.numeric year hour minute", OnDateTimeFormatStringChanged));
        /// <summary>
        /// Used by UpdateValueDisplay; built by OnApplyTemplate with the region as language, or by
        /// non-empty format changes without it.
        /// </summary>
        private DateTimeFormatter _dtfFormatterOfDateTimeNoSeconds;
        /// <summary>
        /// True after AttachEvents(true) and false after any call with false; ShowAttachedFlyout
        /// and Popup_Closed read it.
        /// </summary>
        private bool _isEventAttached = false;

        /// <summary>
        /// As in DateControl, an empty new format reapplies the old one, so the formatter keeps the
        /// last non-empty pattern.
        /// </summary>
        private static void OnDateTimeFormatStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeControl dateTimeControl = (DateTimeControl)d;
            var newFormat = e.NewValue as string;

            if (!string.IsNullOrEmpty(newFormat))
            {
                dateTimeControl.OnDateTimeFormatStringChanged(newFormat);
                return;
            }

            var oldFormat = e.OldValue as string;
            dateTimeControl.OnDateTimeFormatStringChanged(oldFormat);
        }

        private void OnDateTimeFormatStringChanged(string format)
        {
            if (!string.IsNullOrEmpty(format))
            {
                _dtfFormatterOfDateTimeNoSeconds = new DateTimeFormatter(format);
            }
        }

        #endregion
        public System.Nullable<System.DateTime> DateTimeValue
        {
            get
            {
               return (System.Nullable<System.DateTime>)GetValue(DateTimeValueProperty);
            }

            set
            {
                SetValue(DateTimeValueProperty, value);
            }
        }

        public static readonly DependencyProperty DateTimeValueProperty = DependencyProperty.Register(
            "DateTimeValue",
            typeof(object),
            typeof(DateTimeControl),
            new PropertyMetadata(null, OnDateTimeValueChanged));


        /// <summary>
        /// Handlers are detached while the parts are updated so their change events do not feed
        /// back into SetDateTimeValue, and reattached before the event is raised. This also
        /// attaches them when the popup is closed.
        /// </summary>
        private static void OnDateTimeValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeControl dtc = (DateTimeControl)d;
            var newValue = (System.Nullable<System.DateTime>) e.NewValue;
            var oldValue = (System.Nullable<System.DateTime>)e.OldValue;

            if (newValue != oldValue)
            {
                dtc.RemoveEvents();
                dtc.OnDateTimeValueChanged((System.Nullable<System.DateTime>)e.NewValue);
                dtc.AttachEvents(true);
                if (dtc.SelectedDateTimeChanged != null)
                {
                    dtc.SelectedDateTimeChanged(dtc, new SelectedDateChangedEventArgs(newValue));
                }
            }
        }

        /// <summary>
        /// Does nothing until the template has supplied all three parts; OnApplyTemplate calls it
        /// again once they exist.
        /// </summary>
        private void OnDateTimeValueChanged(System.Nullable<System.DateTime> value)
        {
            if (DatePart == null || TimePart == null || ValueDisplay == null)
            {
                return;
            }

            if (value.HasValue)
            {
                // A value on the first day of DateTime.MinValue leaves the date part empty, while
                // the time part still receives the full value.
                if (value.Value.Date == System.DateTime.MinValue)
                {
                    DatePart.SelectedDate = null;
                }
                else
                {
                    DatePart.SelectedDate = value.Value.Date;
                }

                TimePart.SelectedTime = value;
                UpdateValueDisplay(value);
            }
            else
            {
                // Handlers are removed before clearing so the parts do not write back; both
                // callers reattach them afterwards through AttachEvents(true).
                DatePart.SelectedDateChanged -= DatePart_SelectedDateChanged;
                DatePart.SelectedDate = null;

                TimePart.SelectedTimeChanged -= TimePart_SelectedTimeChanged;
                TimePart.SelectedTime = null;

                UpdateValueDisplay(null, true);
            }
        }

        public CircularTimeControl.eMinuteInterval MinuteInterval
        {
            get { return (CircularTimeControl.eMinuteInterval)GetValue(MinuteIntervalProperty); }
            set { SetValue(MinuteIntervalProperty, value); }
        }

        public static readonly DependencyProperty MinuteIntervalProperty = DependencyProperty.Register("MinuteInterval", typeof(CircularTimeControl.eMinuteInterval), typeof(DateTimeControl), new PropertyMetadata(CircularTimeControl.eMinuteInterval.OneMinute));

        public Symbol Symbol
        {
            get { return (Symbol)GetValue(SymbolProperty); }
            set { SetValue(SymbolProperty, value); }
        }

        public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register("Symbol", typeof(Symbol), typeof(DateTimeControl), new PropertyMetadata(Symbol.Calendar));

        /// <summary>
        /// Identifies the IsRequired dependency property.
        /// </summary>
        public static readonly DependencyProperty IsRequiredProperty = DependencyProperty.Register(
            nameof(IsRequired),
            typeof(bool),
            typeof(DateTimeControl),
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
        /// Moves the popup so it stays inside the visible window. For example, with the popup at Y
        /// = 500, a height of 446 and a visible height of 800, the bottom would be at 946, so
        /// VerticalOffset becomes -146 and the popup moves up by that much; otherwise the offset is
        /// reset to 0.
        /// </summary>
        private void Popup_Opened(object sender, object e)
        {
            var pos = PickerPopup.TransformToVisual(null).TransformPoint(new Point(0, 0));
            var visibleRegion = ApplicationView.GetForCurrentView().VisibleBounds;
            // Fallback height and width used while the child has not been rendered yet and its
            // size is still zero.
            var popupHeight = PickerPopup.Child.RenderSize.Height != 0 ? PickerPopup.Child.RenderSize.Height : 446;
            var popupWidth = PickerPopup.Child.RenderSize.Width != 0 ? PickerPopup.Child.RenderSize.Width : 360;
            var offset = pos.Y + popupHeight;
            var offsetX = pos.X + popupWidth;

            if (offset >= visibleRegion.Height)
            {
                PickerPopup.VerticalOffset = visibleRegion.Height - offset;
            }
            else
            {
                PickerPopup.VerticalOffset = 0;
            }

            if (offsetX >= visibleRegion.Width)
            {
                PickerPopup.HorizontalOffset = visibleRegion.Width - offsetX;
            }
            else
            {
                PickerPopup.HorizontalOffset = 0;
            }
        }

        protected override void OnApplyTemplate()
        {
            RemoveEvents(); // Used to remove events in case the OnApplyTemplate method gets called more than once.
            base.OnApplyTemplate();

            if (ClearButton != null)
            {
                // Here the clear button's visibility depends only on IsRequired, not on whether a
                // value is set.
                ClearButton.Visibility = IsRequired ? Visibility.Collapsed : Visibility.Visible;
            }

            if (!string.IsNullOrEmpty(DateTimeFormatString))
            {
                _dtfFormatterOfDateTimeNoSeconds = new DateTimeFormatter(DateTimeFormatString, new string[]
                    { _region.CodeTwoLetter });
            }
            else
            {
                _dtfFormatterOfDateTimeNoSeconds = new DateTimeFormatter("day month.numeric year hour minute", new string[]
                    { _region.CodeTwoLetter });
            }

            // Pushes the current value into the newly created parts and the display, which the
            // property callback skips while the parts are missing.
            OnDateTimeValueChanged(DateTimeValue);
            InitialiseLanguage();
            AttachEvents(true); // Used to add events in case the OnApplyTemplate method gets called more than once.
        }

        private void InitialiseLanguage()
        {
            // Both button captions are set only when both buttons exist in the template.
            if (ClearButton != null && CloseButton != null)
            {
                ClearButton.Content = LocalisedStrings.Clear;
                CloseButton.Content = LocalisedStrings.Close;
            }
        }

        private void RemoveEvents()
        {
            AttachEvents(false);
        }

        /// <summary>
        /// Every handler is removed first, so calling with true repeatedly leaves exactly one
        /// subscription per part that exists in the template.
        /// </summary>
        private void AttachEvents(bool attach)
        {
            if (PickerPopup != null)
            {
                PickerPopup.Opened -= Popup_Opened;
                PickerPopup.Closed -= Popup_Closed;
            }
            if (CloseButton != null)
                CloseButton.Click -= CloseButton_Click;
            if (ClearButton != null)
                ClearButton.Click -= ClearButton_Click;
            if (DatePart != null)
                DatePart.SelectedDateChanged -= DatePart_SelectedDateChanged;
            if (TimePart != null)
                TimePart.SelectedTimeChanged -= TimePart_SelectedTimeChanged;
            _isEventAttached = false;

            if (attach)
            {
                if (PickerPopup != null)
                {
                    PickerPopup.Opened += Popup_Opened;
                    PickerPopup.Closed += Popup_Closed;
                }
                if (CloseButton != null)
                    CloseButton.Click += CloseButton_Click;
                if (ClearButton != null)
                    ClearButton.Click += ClearButton_Click;
                if (DatePart != null)
                    DatePart.SelectedDateChanged += DatePart_SelectedDateChanged;
                if (TimePart != null)
                    TimePart.SelectedTimeChanged += TimePart_SelectedTimeChanged;
                _isEventAttached = true;
            }
        }

        private void ClosePopup(Popup popup)
        {
            // Closes the popup only when it is open; a null popup is ignored.
            if (popup != null && popup.IsOpen)
            {
                popup.IsOpen = false;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (PickerPopup != null)
            {
                PickerPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens the popup and seeds an empty value. The backup is cleared first, so a previous
        /// opening's value is never restored.
        /// </summary>
        private void ShowAttachedFlyout(FrameworkElement element)
        {
            if (element is TextBlock)
            {
                if (!_isEventAttached)
                {
                    AttachEvents(true);
                }

                _dtBackingDateTimeValue = null;
                PickerPopup.IsOpen = true;

                // A value with an empty display counts as empty too, and is replaced by the
                // current time.
                if (!DateTimeValue.HasValue || (ValueDisplay != null && string.IsNullOrEmpty(ValueDisplay.Text)))
                {
                    System.DateTime date = System.DateTime.Now;
                    // The seconds are dropped: opening at 14:37:25 sets the value to 14:37:00 on
                    // today's date.
                    DateTimeValue = new System.DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
                }

                // Only required controls keep a backup, because only they restore one in
                // Popup_Closed.
                if (IsRequired)
                {
                    if (DateTimeValue != null)
                    {
                        _dtBackingDateTimeValue = DateTimeValue;
                    }
                }
            }
        }

        private void Popup_Closed(object sender, object e)
        {
            if (IsRequired)
            {
                // A required control can be cleared while the popup is open, but on closing it
                // gets back the value it had when the popup opened.
                if (DateTimeValue == null || !DateTimeValue.HasValue)
                {
                    if (_dtBackingDateTimeValue != null && _dtBackingDateTimeValue.HasValue)
                    {
                        DateTimeValue = _dtBackingDateTimeValue;
                    }
                }
            }

            // After this, part changes stop reaching DateTimeValue until AttachEvents(true) runs
            // again, from ShowAttachedFlyout or from a DateTimeValue change.
            if (_isEventAttached)
            {
                RemoveEvents();
            }

            var popup = sender as Popup;
            ClosePopup(popup);
        }

        private void UpdateValueDisplay(System.Nullable<System.DateTime> dateTimeValue, bool isNull = false)
        {
            // There is no null check on ValueDisplay; its only caller returns early while
            // ValueDisplay is missing.
            if (!dateTimeValue.HasValue || isNull)
            {
                ValueDisplay.Text = string.Empty;
            }
            else
            {
                System.DateTime date = dateTimeValue.Value;

                if (date.Date == System.DateTime.MinValue)
                {
                    ValueDisplay.Text = date.ToString();
                }
                else
                {
                    ValueDisplay.Text = _dtfFormatterOfDateTimeNoSeconds.Format(date);
                }              
            }
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // The property callback then clears both parts, empties the display and raises
            // SelectedDateTimeChanged with null.
            DateTimeValue = null;
        }

        private void DatePart_SelectedDateChanged(object sender, SelectedDateChangedEventArgs e)
        {
            // Detached while the value is merged, so the DateTimeValue update that rewrites
            // DatePart.SelectedDate does not call this handler again.
            DatePart.SelectedDateChanged -= DatePart_SelectedDateChanged;

            var picker = sender as DateControl;

            if (picker != null)
            {
                // The new date is combined with the time part's current value, which may be null
                // and then gives midnight.
                SetDateTimeValue(picker.SelectedDate, TimePart.SelectedTime);
            }

            DatePart.SelectedDateChanged += DatePart_SelectedDateChanged;
        }

        private void TimePart_SelectedTimeChanged(object sender, SelectedDateChangedEventArgs e)
        {
            TimePart.SelectedTimeChanged -= TimePart_SelectedTimeChanged;
            var picker = sender as CircularTimeControl;

            if (picker != null)
            {
                System.Nullable<System.DateTime> previousValue = DateTimeValue;

                // Today's date is only a carrier; SetDateTimeValue uses only the time of day from
                // this value.
                System.DateTime timePick = System.DateTime.Now.Date;

                if (picker.SelectedTime != null)
                {
                    timePick = System.DateTime.Now.Date.Add(picker.SelectedTime.GetValueOrDefault().TimeOfDay);
                }
                else
                {
                    // A cleared time keeps the date at midnight. The handler is reattached here
                    // because the return skips the last line.
                    SetDateTimeValue(DatePart.SelectedDate, null);
                    TimePart.SelectedTimeChanged += TimePart_SelectedTimeChanged;
                    return;
                }
                
                // When the time moves to exactly midnight the date may be shifted: from a previous
                // time after noon it goes a day forward, otherwise the date stays. Date events are off
                // so the shift does not write the value twice.
                if (timePick.TimeOfDay == System.TimeSpan.Zero && previousValue != null)
                {
                    // For example, a previous time of 18:30 moved to 00:00 advances the selected
                    // date by one day, so the value becomes the following midnight.
                    if (previousValue.Value.TimeOfDay > System.TimeSpan.FromHours(12))
                    {
                        if (DatePart.SelectedDate != null)
                        {
                            DatePart.SelectedDateChanged -= DatePart_SelectedDateChanged;
                            DatePart.SelectedDate = DatePart.SelectedDate.Value.AddDays(1);
                            DatePart.SelectedDateChanged += DatePart_SelectedDateChanged;
                        }
                    }
                    else
                    {
                        if (previousValue.Value.TimeOfDay < timePick.TimeOfDay)
                        {
                            if (DatePart.SelectedDate != null)
                            {
                                DatePart.SelectedDateChanged -= DatePart_SelectedDateChanged;
                                DatePart.SelectedDate = DatePart.SelectedDate.Value.Subtract(System.TimeSpan.FromDays(1));
                                DatePart.SelectedDateChanged += DatePart_SelectedDateChanged;
                            }
                        }
                    }

                    SetDateTimeValue(DatePart.SelectedDate, timePick);
                }
                else
                {
                    SetDateTimeValue(DatePart.SelectedDate, timePick);
                }
            }

            TimePart.SelectedTimeChanged += TimePart_SelectedTimeChanged;
        }

        /// <summary>
        /// Merges a date and a time into DateTimeValue with the seconds set to zero. A missing date
        /// uses today's date and a missing time uses midnight; for example, with a date and a time
        /// of 09:15:40 the result is that date at 09:15:00.
        /// </summary>
        private void SetDateTimeValue(System.Nullable<System.DateTime> datePart, System.Nullable<System.DateTime> timePart)
        {
            // When both parts are empty the value is left unchanged; clearing goes through
            // ClearButton_Click instead.
            if (!datePart.HasValue && !timePart.HasValue)
            {
                return;
            }

            System.DateTime workingValue = System.DateTime.Now.Date;
            System.TimeSpan timeSpan = System.TimeSpan.Zero;

            if (datePart.HasValue)
            {
                workingValue = datePart.Value.Date;
            }

            if (timePart.HasValue)
            {
                timeSpan = timePart.Value.TimeOfDay;
                workingValue = workingValue.AddSeconds(timeSpan.TotalSeconds);
            }

            // The value is written only when it is unset or differs from the merged value.
            if (DateTimeValue == null || !DateTimeValue.Value.Equals(workingValue))
            {
                DateTimeValue = new System.DateTime(workingValue.Year, workingValue.Month, workingValue.Day, workingValue.Hour, workingValue.Minute, 0);
            }
        }
    }
}
