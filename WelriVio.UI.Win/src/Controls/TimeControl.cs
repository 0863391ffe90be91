using System;
using System.Diagnostics.CodeAnalysis;
using Windows.Globalization.DateTimeFormatting;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A control where the user can select or enter a time of day.
    /// </summary>
    [TemplatePart(Name = "ValueDisplay", Type = typeof(TextBlock))]
    [TemplatePart(Name = "ClearButton", Type = typeof(Button))]
    public partial class TimeControl : Button
    {
        #region Nested types

        /// <summary>
        /// Specifies the available minute intervals.
        /// </summary>
        public enum eMinuteInterval
        {
            /// <summary>
            /// One minute.
            /// </summary>
            OneMinute = 0,

            /// <summary>
            /// Five minutes.
            /// </summary>
            FiveMinute,

            /// <summary>
            /// Ten minutes.
            /// </summary>
            TenMinute,

            /// <summary>
            /// Fifteen minutes.
            /// </summary>
            FifteenMinute,

            /// <summary>
            /// Twenty minutes.
            /// </summary>
            TwentyMinute,

            /// <summary>
            /// Thirty minutes.
            /// </summary>
            ThirtyMinute
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets ValueDisplay's value.
        /// </summary>
        /// <value>A TextBlock instance.</value>
        private TextBlock ValueDisplay
        {
            get { return (TextBlock)GetTemplateChild("ValueDisplay"); }
        }

        /// <summary>
        /// Gets ClearButton's value.
        /// </summary>
        /// <value>A Button instance.</value>
        private Button ClearButton
        {
            get { return (Button)GetTemplateChild("ClearButton"); }
        }

        #endregion

        #region Events

        /// <summary>
        /// Fires on the event of the selected time changed.
        /// </summary>
        public event EventHandler<SelectedDateChangedEventArgs> SelectedTimeChanged;

        #endregion

        #region SelectedTimeProperty Property

        /// <summary>
        /// Identifies the SelectedTimeProperty dependency property.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object", Justification = "Used consistently throughout the UMA codebase")]
        public readonly static DependencyProperty SelectedTimeProperty =
                            DependencyProperty.Register("SelectedTime",
                                                        typeof(object),
                                                        typeof(TimeControl),
                                                        new PropertyMetadata(null, SelectedTimeChangedCallback));

        /// <summary>
        /// Gets or sets the SelectedTime value.
        /// </summary>
        /// <value>
        /// A DateTime instance.
        /// </value>
        public DateTime? SelectedTime
        {
            get { return (DateTime?)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        /// <summary>
        /// Called when the value of the SelectedTime property has been changed.
        /// </summary>
        /// <param name="obj">
        /// The source dependency object.
        /// </param>
        /// <param name="args">
        /// The event's arguments.
        /// </param>
        private static void SelectedTimeChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var oldValue = (DateTime?)args.OldValue;
            var newValue = (DateTime?)args.NewValue;

            // Only a real change updates listeners and the display, so assigning an equal time
            // does nothing here.
            if (newValue != oldValue)
            {
                var timeControl = (TimeControl)obj;
                // This SetTime overload raises SelectedTimeChanged; it is not the parameterless
                // one that sets the current time.
                timeControl.SetTime(newValue);
                timeControl.UpdateValueDisplay(newValue);
            }
        }

        #endregion

        #region TimeFormatString Property

        /// <summary>
        /// Identifies the TimeFormatString dependency property.
        /// </summary>
        public readonly static DependencyProperty TimeFormatStringProperty =
                            DependencyProperty.Register("TimeFormatString",
                                                        typeof(string),
                                                        typeof(TimeControl),
                                                        new PropertyMetadata("hour minute", OnTimeFormatStringChanged));

        /// <summary>
        /// Gets or sets the formatting string.
        /// </summary>
        /// <value>
        /// A String instance.
        /// </value>
        public string TimeFormatString
        {
            get { return (string)GetValue(TimeFormatStringProperty); }
            set { SetValue(TimeFormatStringProperty, value); }
        }

        /// <summary>
        /// Called when the time format string has been changed.
        /// </summary>
        /// <param name="d">
        /// The dependency object.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private static void OnTimeFormatStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var timeControl = (TimeControl)d;
            var newFormat = e.NewValue as string;

            // An empty or null format falls back to the previous format, so the formatter always
            // has a non-empty pattern.
            if (!string.IsNullOrEmpty(newFormat))
            {
                timeControl.OnTimeFormatStringChanged(newFormat);
            }
            else
            {
                var oldFormat = e.OldValue as string;
                timeControl.OnTimeFormatStringChanged(oldFormat);
            }
        }

        /// <summary>
        /// Called when the time format string has been changed.
        /// </summary>
        /// <param name="format">
        /// The new format string.
        /// </param>
        private void OnTimeFormatStringChanged(string format)
        {
            if (!string.IsNullOrEmpty(format))
            {
                // This formatter is built with no region list, unlike the one built in
                // OnApplyTemplate.
                _dtfFormatterTimeOnly = new DateTimeFormatter(format);
            }
        }

        #endregion

        /// <summary>
        /// The formatted time only.
        /// </summary>
        private DateTimeFormatter _dtfFormatterTimeOnly;

        private Windows.Globalization.GeographicRegion _region;

        public TimeControl()
        {
            DefaultStyleKey = typeof(TimeControl);
            _region = new Windows.Globalization.GeographicRegion();

            // Pressing the control opens a time picker, which starts at the selected time and
            // steps by the minute interval.
            var picker = new TimePickerFlyout();
            picker.Opening += (s, e) =>
            {
                picker.MinuteIncrement = GetIntervalValue();
                picker.Time = (SelectedTime ?? DateTime.Now).TimeOfDay;
            };
            picker.TimePicked += (s, e) => SelectedTime = DateTime.Today + e.NewTime;
            Flyout = picker;
        }

        /// <summary>
        /// Notifies listeners that the selected time has changed.
        /// </summary>
        /// <param name="newValue">
        /// The new time.
        /// </param>
        internal void SetTime(DateTime? newValue)
        {
            // Raised for clears as well, with a null time.
            SelectedTimeChanged?.Invoke(this, new SelectedDateChangedEventArgs(newValue));
        }

        #region IsRequired Property

        /// <summary>
        /// Identifies the IsRequired dependency property.
        /// </summary>
        public readonly static DependencyProperty IsRequiredProperty =
                            DependencyProperty.Register("IsRequired",
                                                        typeof(bool),
                                                        typeof(TimeControl),
                                                        new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether this instance is required.
        /// </summary>
        /// <value>
        /// A Boolean instance.
        /// </value>
        public bool IsRequired
        {
            get { return (bool)GetValue(IsRequiredProperty); }
            set { SetValue(IsRequiredProperty, value); }
        }

        #endregion

        #region DisplayDefaultTime Property

        /// <summary>
        /// Identifies the DisplayDefaultTime dependency property.
        /// </summary>
        public readonly static DependencyProperty DisplayDefaultTimeProperty =
                            DependencyProperty.Register("DisplayDefaultTime",
                                                        typeof(bool),
                                                        typeof(TimeControl),
                                                        new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether [display default time].
        /// </summary>
        /// <value>
        /// A Boolean instance.
        /// </value>
        public bool DisplayDefaultTime
        {
            get { return (bool)GetValue(DisplayDefaultTimeProperty); }
            set { SetValue(DisplayDefaultTimeProperty, value); }
        }

        #endregion

        #region MinuteInterval Property

        /// <summary>
        /// Identifies the MinuteInterval dependency property.
        /// </summary>
        public readonly static DependencyProperty MinuteIntervalProperty =
                            DependencyProperty.Register("MinuteInterval",
                                                        typeof(eMinuteInterval),
                                                        typeof(TimeControl),
                                                        new PropertyMetadata(eMinuteInterval.OneMinute));

        /// <summary>
        /// Gets or sets the minute interval.
        /// </summary>
        /// <value>The minute interval.</value>
        public eMinuteInterval MinuteInterval
        {
            get { return (eMinuteInterval)GetValue(MinuteIntervalProperty); }
            set { SetValue(MinuteIntervalProperty, value); }
        }

        /// <summary>
        /// Gets the value from the minute interval eumeration.
        /// </summary>
        /// <param name="minuteInterval">The minute interval.</param>
        /// <returns>Indicates number set for the minute interval.</returns>
        private int GetValueFromMinuteInterval(eMinuteInterval minuteInterval)
        {
            switch (minuteInterval)
            {
                case eMinuteInterval.FiveMinute:
                    return 5;
                case eMinuteInterval.TenMinute:
                    return 10;
                case eMinuteInterval.FifteenMinute:
                    return 15;
                case eMinuteInterval.TwentyMinute:
                    return 20;
                case eMinuteInterval.ThirtyMinute:
                    return 30;
                default:
                    return 1;
            }
        }

        #endregion

        /// <summary>
        /// Called when the template has been applied.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Handlers are removed before they are added again, so applying the template more than
            // once does not attach them twice.
            RemoveEvents();

            if (ClearButton != null)
            {
                // The clear button is offered only when a time is set and a value is not required.
                ClearButton.Visibility = this.SelectedTime.HasValue
                                            && !this.IsRequired ?
                                            Visibility.Visible
                                            : Visibility.Collapsed;
            }

            if (!string.IsNullOrEmpty(TimeFormatString))
            {
                // _region must already be assigned here, or reading CodeTwoLetter throws.
                _dtfFormatterTimeOnly = new DateTimeFormatter(TimeFormatString, new string[] { _region.CodeTwoLetter });
            }
            else
            {
                // With no format string set, the default pattern of hour and minute is used.
                _dtfFormatterTimeOnly = new DateTimeFormatter("hour minute", new string[] { _region.CodeTwoLetter });
            }

            // The display is refreshed after the formatter is built, so the current time appears
            // in the chosen format.
            UpdateValueDisplay(this.SelectedTime);

            AddEvents(true);
        }

        /// <summary>
        /// Gets the interval value.
        /// </summary>
        /// <returns>Indicates value of interval.</returns>
        internal int GetIntervalValue()
        {
            // Values not listed, including OneMinute, give 1.
            switch (MinuteInterval)
            {
                case eMinuteInterval.FiveMinute:
                    return 5;
                case eMinuteInterval.TenMinute:
                    return 10;
                case eMinuteInterval.FifteenMinute:
                    return 15;
                case eMinuteInterval.TwentyMinute:
                    return 20;
                case eMinuteInterval.ThirtyMinute:
                    return 30;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Removes the events.
        /// </summary>
        private void RemoveEvents()
        {
            AddEvents(false);
        }

        private void AddEvents(bool add)
        {
            var clearButton = ClearButton;
            if (clearButton == null)
                return;

            clearButton.Click -= ClearButton_Click;
            if (add)
                clearButton.Click += ClearButton_Click;
        }

        /// <summary>
        /// Clears the user input.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Windows.UI.Xaml.RoutedEventArgs"/> instance containing the event data.</param>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            ClearTime();
        }

        /// <summary>
        /// Update value display with the specified timeValue.
        /// </summary>
        /// <param name="timeValue"> Indicates time value. </param>
        /// <param name="isNull"> A value indicating whether is null or not. </param>
        private void UpdateValueDisplay(DateTime? timeValue, bool isNull = false)
        {
            // Before the template is applied there is nothing to show; OnApplyTemplate refreshes
            // the display once the formatter is built.
            if (ValueDisplay == null || _dtfFormatterTimeOnly == null)
            {
                return;
            }

            // The non-short-circuit "|" evaluates both sides; with either a missing time or isNull
            // set, the text is cleared.
            if (!timeValue.HasValue | isNull)
            {
                // ValueDisplay comes from the template, so this runs only after the template has
                // been applied.
                ValueDisplay.Text = string.Empty;
            }
            else
            {
                DateTime dtm = timeValue.Value;
                // Only the time of day is kept and put on today's date before formatting, so the
                // stored date part never shows.
                dtm = (DateTime.Today).AddTicks(dtm.TimeOfDay.Ticks);
                ValueDisplay.Text = _dtfFormatterTimeOnly.Format(dtm);
            }

            if (ClearButton != null)
            {
                ClearButton.Visibility = this.SelectedTime.HasValue
                                            && !this.IsRequired ?
                                            Visibility.Visible
                                            : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Clears the entered time.
        /// </summary>
        internal void ClearTime()
        {
            // Events are detached around the assignment and reattached after; the property change
            // callback still runs and raises SelectedTimeChanged.
            AddEvents(false);
            SelectedTime = null;
            AddEvents(true);
        }

        /// <summary>
        /// Sets the current time.
        /// </summary>
        internal void SetTime()
        {
            AddEvents(false);
            // The full current date and time is stored, though only the time of day is shown.
            SelectedTime = DateTime.Now;
            AddEvents(true);
        }
    }
}
