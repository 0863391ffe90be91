/*
 * Lets the user pick a time of day by dragging an hour thumb and a minute thumb around rings, and
 * keeps a TimePicker template part in step with them. The SelectedTime dependency property holds
 * the value: each change runs through SelectedTimeChangedCallback and SetTime into
 * DisplaySelectedTimeOnUI, which turns hours into 30° steps and minutes into 6° steps, rotates the
 * ring slices and transforms, and then raises SelectedTimeChanged. The drag handlers turn touch
 * points into clockwise-from-top angles with GetAngle. The hour drag keeps a TimeVector history to
 * guess the drag direction and whether the angle lies in the second twelve hours (360–720°). Each
 * handler detaches every event with RemoveEvents and reattaches with AddEvents(true), so its own
 * writes to TimePicker.Time do not re-enter TimeChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using WelriVio.UI.Resources;
using Windows.Foundation;
using Windows.UI.Xaml.Input;
using Windows.UI;
using Windows.Foundation.Metadata;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A circular time picker control.
    ///</summary>
    [TemplatePart(Name = "TimePickerControl", Type = typeof(TimePicker))]
    [TemplatePart(Name = "ClearButton", Type = typeof(Button))]
    [TemplatePart(Name = "rsMinuteRing", Type = typeof(RingSlice))]
    [TemplatePart(Name = "rsHourRing", Type = typeof(RingSlice))]
    [TemplatePart(Name = "rsHourRing24", Type = typeof(RingSlice))]
    [TemplatePart(Name = "MinuteManipulationDrag", Type = typeof(Grid))]
    [TemplatePart(Name = "HourManipulationDrag", Type = typeof(Grid))]
    [TemplatePart(Name = "HourTransformation", Type = typeof(CompositeTransform))]
    [TemplatePart(Name = "MinuteTransformation", Type = typeof(CompositeTransform))]
    [TemplatePart(Name = "HourLabelTransform", Type = typeof(CompositeTransform))]
    [TemplatePart(Name = "MinuteLabelTransform", Type = typeof(CompositeTransform))]
    [TemplatePart(Name = "MinuteThumbText", Type = typeof(TextBlock))]
    [TemplatePart(Name = "HourThumbText", Type = typeof(TextBlock))]
    public partial class CircularTimeControl : Control
    {
        /// <summary>
        /// Backing store for SelectedTime; the default null means no time is selected, and every
        /// change is routed through SelectedTimeChangedCallback.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register(
            nameof(SelectedTime),
            typeof(object),
            typeof(CircularTimeControl),
            new PropertyMetadata(null, SelectedTimeChangedCallback));

        /// <summary>
        /// Each template accessor calls GetTemplateChild on every read, so it yields null before
        /// OnApplyTemplate or when the template has no part of that name; only some callers check
        /// for null.
        /// </summary>
        private RingSlice RsHourRing
        {
            get { return GetTemplateChild("rsHourRing") as RingSlice; }
        }

        private RingSlice RsMinuteRing
        {
            get { return GetTemplateChild("rsMinuteRing") as RingSlice; }
        }

        /// <summary>
        /// Second hour ring, drawn only for the part of the hour angle beyond 360°, that is for
        /// hours 12 to 23.
        /// </summary>
        private RingSlice RsHourRing24
        {
            get { return GetTemplateChild("rsHourRing24") as RingSlice; }
        }

        private Grid HourManipulationDrag
        {
            get { return GetTemplateChild("HourManipulationDrag") as Grid; }
        }

        private Grid MinuteManipulationDrag
        {
            get { return GetTemplateChild("MinuteManipulationDrag") as Grid; }
        }

        private CompositeTransform HourTransformation
        {
            get { return GetTemplateChild("HourTransformation") as CompositeTransform; }
        }

        private CompositeTransform MinuteTransformation
        {
            get { return GetTemplateChild("MinuteTransformation") as CompositeTransform; }
        }

        private CompositeTransform HourPickerTransformation
        {
            get { return GetTemplateChild("HourPickerTransformation") as CompositeTransform; }
        }

        private CompositeTransform MinutePickerTransformation
        {
            get { return GetTemplateChild("MinutePickerTransformation") as CompositeTransform; }
        }

        private CompositeTransform MinuteLabelTransform
        {
            get { return GetTemplateChild("MinuteLabelTransform") as CompositeTransform; }
        }

        private CompositeTransform HourLabelTransform
        {
            get { return GetTemplateChild("HourLabelTransform") as CompositeTransform; }
        }

        private TextBlock MinuteThumbText
        {
            get { return GetTemplateChild("MinuteThumbText") as TextBlock; }
        }

        private TextBlock HourThumbText
        {
            get { return GetTemplateChild("HourThumbText") as TextBlock; }
        }

        private Button ClearButton
        {
            get { return GetTemplateChild("ClearButton") as Button; }
        }

        private TimePicker TimePickerControl
        {
            get { return GetTemplateChild("TimePickerControl") as TimePicker; }
        }

        /// <summary>
        /// Raised by SetTime after the UI has been redrawn, carrying the new value, which may be
        /// null.
        /// </summary>
        public event EventHandler<SelectedDateChangedEventArgs> SelectedTimeChanged;

        //to set this control to a previous selection
        public DateTime? SelectedTime
        {
            get { return (DateTime?)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        private static void SelectedTimeChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var circularDateControl = (CircularTimeControl)obj;

            var oldValue = (DateTime?)args.OldValue;
            var newValue = (DateTime?)args.NewValue;

            // The dependency property system already skips equal values; this check keeps SetTime
            // from running on a no-op, so no event fires for it.
            if (newValue != oldValue)
                circularDateControl.SetTime(newValue);
        }

        /// <summary>
        /// Redraws first and notifies second, so subscribers see rings and TimePicker that already
        /// match the new value.
        /// </summary>
        private void SetTime(DateTime? newValue)
        {
            DisplaySelectedTimeOnUI(newValue);

            //send event out if subscribed
            if (SelectedTimeChanged != null)
                SelectedTimeChanged(this, new SelectedDateChangedEventArgs(newValue));
        }

        /// <summary>
        /// Does nothing until the rings, hour and minute transforms and TimePicker exist, which is
        /// why OnApplyTemplate calls it again once the template is in place.
        /// </summary>
        private void DisplaySelectedTimeOnUI(DateTime? newSelectedDate)
        {
            if (RsMinuteRing != null && RsHourRing != null && MinuteTransformation != null && HourTransformation != null && TimePickerControl != null)
            {
                var newDate = newSelectedDate;
                // Only newSelectedDate is reassigned; the branch below tests the copy newDate
                // taken before, so a null input still takes the reset path.
                if (!newSelectedDate.HasValue)
                    newSelectedDate = DateTime.Today;

                if (newDate.HasValue)
                {
                    //Set Minute Value
                    TimeSpan selectedTime = newDate.Value.TimeOfDay;
                    int intSelectedMinuteValue = selectedTime.Minutes;
                    // Minutes are cut down to the interval before drawing, e.g. 37 minutes at a
                    // 15-minute interval gives 37 - 7 = 30, i.e. 180°.
                    intSelectedMinuteValue = intSelectedMinuteValue - intSelectedMinuteValue % GetIntervalValue();
                    double dblAngleMinute = GetAngleFromMinutes(intSelectedMinuteValue);

                    //Set Hour Value
                    double dblAngleHour = GetAngleFromHours(selectedTime.Hours);
                    // The hour angle spans 0–690°, e.g. 14:00 gives 420°, while the TimePicker
                    // receives the unrounded minutes.
                    TimePickerControl.Time = new TimeSpan(selectedTime.Hours, selectedTime.Minutes, 0);

                    //Set the produced values in this class fields for the later use
                    _angleMinute = dblAngleMinute;
                    // Stored so that GetSelectedTime and the drag handlers continue from the drawn
                    // position.
                    _angleHour = dblAngleHour;
                    SetUIDataAngleMinute(dblAngleMinute);
                    SetUIDataAngleHour(dblAngleHour);
                }
                else
                {
                    // A null time sets the TimePicker to a zero span and returns both thumbs to
                    // the top.
                    TimePickerControl.Time = new TimeSpan();
                    const double dblAngleMinute = 0;
                    const double dblAngleHour = 0;
                    _angleMinute = dblAngleMinute;
                    _angleHour = dblAngleHour;
                    SetUIDataAngleMinute(dblAngleMinute);
                    SetUIDataAngleHour(dblAngleHour);
                }
            }
        }

        /// <summary>
        /// Sets the coloured arc length and the thumb rotation to the same angle, and
        /// counter-rotates the label so its text stays upright while the thumb turns.
        /// </summary>
        private void SetUIDataAngleMinute(double angleMinute)
        {
            //set the size of coloured minute ring
            RsMinuteRing.EndAngle = angleMinute;

            //set minute picker transform 
            MinutePickerTransformation.Rotation = angleMinute;

            //Set minute label tranform
            MinuteLabelTransform.Rotation = -Convert.ToDouble(angleMinute);

            //these are the transformations to set the picker in its position
            MinuteTransformation.Rotation = angleMinute;
        }

        /// <summary>
        /// Splits the 0–720° hour angle over two rings, e.g. 420° fills the first ring and draws
        /// 60° on the 24-hour ring, with both thumb transforms set to 60°.
        /// </summary>
        private void SetUIDataAngleHour(double angleHour)
        {
            //Create another angle which ranges from 0 to 360
            var mod_angleHour = angleHour > 360 ? angleHour - 360 : angleHour;

            //This block of code is to draw the 2 circles representing midnight and midday
            //and colouring in floater in between
            if (angleHour > 360)
            {
                //Leave small gap so circle will still draw
                RsHourRing.EndAngle = 359.9;
                // For 420°, mod_angleHour is 60, so the second ring ends at 60°.
                RsHourRing24.EndAngle = mod_angleHour;
            }
            else
            {
                // At exactly 360° (noon) the first ring ends at 360 and the second ring stays
                // empty.
                RsHourRing.EndAngle = angleHour;
                RsHourRing24.EndAngle = 0;
            }

            //Set the transform to the mod angle to bring it to the northern position
            HourPickerTransformation.Rotation = mod_angleHour;

            //Set hour label tranform to move in parallel with parent
            HourLabelTransform.Rotation = -Convert.ToDouble(mod_angleHour);

            //Transform to the desired position
            HourTransformation.Rotation = mod_angleHour;
        }

        /// <summary>
        /// 6° per minute, so 60 minutes make one full turn.
        /// </summary>
        private double GetAngleFromMinutes(int minute)
        {
            return minute * 6;
        }

        /// <summary>
        /// 30° per hour, so 12 hours make one turn and 23 hours give 690°.
        /// </summary>
        private double GetAngleFromHours(int hour)
        {
            return hour * 30;
        }

        /// <summary>
        /// Has no change callback; the TimePicker's MinuteIncrement is set from it only in
        /// OnApplyTemplate, and the drag and display code read it through GetIntervalValue.
        /// </summary>
        public eMinuteInterval MinuteInterval
        {
            get { return (eMinuteInterval)GetValue(MinuteIntervalProperty); }
            set { SetValue(MinuteIntervalProperty, value); }
        }

        public static readonly DependencyProperty MinuteIntervalProperty =
            DependencyProperty.Register(nameof(MinuteInterval), typeof(eMinuteInterval), typeof(CircularTimeControl),
            new PropertyMetadata(eMinuteInterval.OneMinute));

        /// <summary>
        /// Read only in OnApplyTemplate, where it hides the Clear button when true.
        /// </summary>
        public bool IsRequired
        {
            get { return (bool)GetValue(IsRequiredProperty); }
            set { SetValue(IsRequiredProperty, value); }
        }

        public static readonly DependencyProperty IsRequiredProperty =
            DependencyProperty.Register(nameof(IsRequired), typeof(bool), typeof(CircularTimeControl),
            new PropertyMetadata(false));

        public SolidColorBrush RingBackground
        {
            get { return (SolidColorBrush)GetValue(RingBackgroundProperty); }
            set { SetValue(RingBackgroundProperty, value); }
        }

        /// <summary>
        /// Default ring colours; these brush properties have no change callbacks in this class.
        /// </summary>
        public static readonly DependencyProperty RingBackgroundProperty =
            DependencyProperty.Register(nameof(RingBackground), typeof(SolidColorBrush), typeof(CircularTimeControl),
            new PropertyMetadata(new SolidColorBrush(Colors.WhiteSmoke)));

        /// <summary>
        /// 12 hour ring
        /// </summary>
        public SolidColorBrush HourRingForeground
        {
            get { return (SolidColorBrush)GetValue(HourRingForegroundProperty); }
            set { SetValue(HourRingForegroundProperty, value); }
        }

        public static readonly DependencyProperty HourRingForegroundProperty =
            DependencyProperty.Register(nameof(HourRingForeground), typeof(SolidColorBrush), typeof(CircularTimeControl),
            new PropertyMetadata(new SolidColorBrush(Colors.PowderBlue)));

        /// <summary>
        /// 24 hour ring
        /// </summary>
        public SolidColorBrush HourRingForeground24
        {
            get { return (SolidColorBrush)GetValue(HourRingForeground24Property); }
            set { SetValue(HourRingForeground24Property, value); }
        }

        public static readonly DependencyProperty HourRingForeground24Property =
            DependencyProperty.Register(nameof(HourRingForeground24), typeof(SolidColorBrush), typeof(CircularTimeControl),
            new PropertyMetadata(new SolidColorBrush(Colors.RoyalBlue)));

        public SolidColorBrush MinuteRingForeground
        {
            get { return (SolidColorBrush)GetValue(MinuteRingForegroundProperty); }
            set { SetValue(MinuteRingForegroundProperty, value); }
        }

        public static readonly DependencyProperty MinuteRingForegroundProperty =
            DependencyProperty.Register(nameof(MinuteRingForeground), typeof(SolidColorBrush), typeof(CircularTimeControl),
            new PropertyMetadata(new SolidColorBrush(Colors.HotPink)));

        //field for the angle calculated
        private bool _bInitialHourAngleAdded;
        /// <summary>
        /// Hour angle from 0 to 720; values above 360 stand for hours 12 to 23.
        /// </summary>
        private double _angleHour;
        /// <summary>
        /// Minute angle from 0 to 360, six degrees per minute.
        /// </summary>
        private double _angleMinute;
        /// <summary>
        /// Touch angle at the start of an hour drag, plus 360 when the selected hour is 12 or
        /// later, e.g. 15:00 touched at 90° gives 450.
        /// </summary>
        private double _dInitialTime_Hour_Angle;
        /// <summary>
        /// Last touch point of the hour drag, used to work out the previous raw angle for the next
        /// TimeVector.
        /// </summary>
        private Point _pPreviousPointRaw_Hour;
        /// <summary>
        /// SelectedTime captured when the hour drag starts; it becomes the time of the first
        /// vector.
        /// </summary>
        private DateTime? _dtInitialTime;

        /// <summary>
        /// Hour-drag history used to vote on direction; it is cleared by ResetDeltaAngles when the
        /// drag completes.
        /// </summary>
        private readonly List<TimeVector> _lstAngleVectors = new List<TimeVector>();

        /// <summary>
        /// Sets the default style key so that the default Style for this control
        /// is looked up in Themes/Generic.xaml
        ///</summary>
        public CircularTimeControl()
        {
            // The matching default style, and with it the named template parts, comes from
            // Themes/Generic.xaml.
            DefaultStyleKey = typeof(CircularTimeControl);
        }

        /// <summary>
        /// This overide allows us to access the individual parts of the control
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Nothing may fire while the parts are being set up; AddEvents(true) at the end
            // reattaches.
            RemoveEvents();

            if (ClearButton != null)
            {
                ClearButton.Visibility = IsRequired ? Visibility.Collapsed : Visibility.Visible;
            }
            //Set language Captions
            InitialiseLanguage();
            // TimePickerControl is used here without a null check, so the template has to supply
            // it.
            TimePickerControl.MinuteIncrement = GetIntervalValue();
            // SelectedTime may have been set before the template existed, when
            // DisplaySelectedTimeOnUI did nothing, so it is drawn again now.
            DisplaySelectedTimeOnUI(SelectedTime);
            // Attached last, so the TimePicker.Time write in the redraw above does not raise
            // TimeChanged.
            AddEvents(true);
        }

        private void InitialiseLanguage()
        {
            // All three parts must exist; if any is missing, no captions are set.
            if (HourThumbText == null || MinuteThumbText == null || ClearButton == null)
                return;

            HourThumbText.Text = LocalisedStrings.Hour;
            MinuteThumbText.Text = LocalisedStrings.Min;
            ClearButton.Content = LocalisedStrings.Clear;
        }

        private void TimePickerControl_TimeChanged(object sender, TimePickerValueChangedEventArgs e)
        {
            // Without detaching, setting SelectedTime would redraw, write TimePicker.Time and
            // raise TimeChanged again.
            RemoveEvents();
            UpdateSelectedTimeFromInputs();
            AddEvents(true);
        }

        private void RemoveEvents()
        {
            AddEvents(false);
        }

        /// <summary>
        /// Always unsubscribes before subscribing, so repeated AddEvents(true) calls leave one
        /// handler per event; with false it only unsubscribes.
        /// </summary>
        private void AddEvents(bool add)
        {
            if (TimePickerControl != null)
            {
                TimePickerControl.TimeChanged -= TimePickerControl_TimeChanged;
                if (add)
                    TimePickerControl.TimeChanged += TimePickerControl_TimeChanged;
            }

            if (MinuteManipulationDrag != null)
            {
                MinuteManipulationDrag.ManipulationDelta -= MinuteManipulationDrag_ManipulationDelta;
                MinuteManipulationDrag.ManipulationCompleted -= MinuteManipulationDrag_ManipulationCompleted;
                if (add)
                {
                    MinuteManipulationDrag.ManipulationDelta += MinuteManipulationDrag_ManipulationDelta;
                    MinuteManipulationDrag.ManipulationCompleted += MinuteManipulationDrag_ManipulationCompleted;
                }
            }

            if (HourManipulationDrag != null)
            {
                HourManipulationDrag.ManipulationStarted -= HourManipulationDrag_ManipulationStarted;
                HourManipulationDrag.ManipulationDelta -= HourManipulationDrag_ManipulationDelta;
                HourManipulationDrag.ManipulationCompleted -= HourManipulationDrag_ManipulationCompleted;
                if (add)
                {
                    HourManipulationDrag.ManipulationStarted += HourManipulationDrag_ManipulationStarted;
                    HourManipulationDrag.ManipulationDelta += HourManipulationDrag_ManipulationDelta;
                    HourManipulationDrag.ManipulationCompleted += HourManipulationDrag_ManipulationCompleted;
                }
            }

            if (ClearButton != null)
            {
                ClearButton.Click -= ClearButton_Click;
                if (add)
                    ClearButton.Click += ClearButton_Click;
            }
        }

        private void UpdateSelectedTimeFromInputs()
        {
            // A TimePicker value of exactly 00:00 has zero ticks, so midnight clears the
            // selection.
            if (TimePickerControl.Time.Ticks > 0)
            {
                // The date part is 0001-01-01; only the time of day carries meaning.
                SelectedTime = new DateTime(1, 1, 1, TimePickerControl.Time.Hours, TimePickerControl.Time.Minutes, 0);
            }
            else
            {
                SelectedTime = null;
            }
        }

        /// <summary>
        /// Updates the minute thumb and the TimePicker while dragging; SelectedTime is only
        /// committed in ManipulationCompleted.
        /// </summary>
        private void MinuteManipulationDrag_ManipulationDelta(object sender, ManipulationDeltaRoutedEventArgs e)
        {
            RemoveEvents();

            var minuteManipulationDrag = sender as Grid;
            if (minuteManipulationDrag != null)
            {
                // GetAngle returns a whole-degree angle in 0–360 measured clockwise from the top
                // of the drag grid.
                var rawangle = GetAngle(e.Position, minuteManipulationDrag.RenderSize);

                // At 360°, a previous angle above 180 becomes 1, one below 180 becomes 359.9, and
                // exactly 180 is kept.
                if (rawangle == 360)
                {
                    if (_angleMinute > 180)
                        _angleMinute = 1;
                    else if (_angleMinute < 180)
                        _angleMinute = 359.9;
                }
                else
                {
                    _angleMinute = rawangle;
                }

                //Paint the Ring and rotate the transforms
                SetUIDataAngleMinute(rawangle);

                //Produce selected time with the available setting
                DateTime selectedTime = GetSelectedTime();

                // only update UI with new minutes
                TimePickerControl.Time = new TimeSpan(TimePickerControl.Time.Hours, selectedTime.Minute, TimePickerControl.Time.Seconds);
            }

            AddEvents(true);
        }

        /// <summary>
        /// Commits the final minute angle; setting SelectedTime redraws through the callback, which
        /// snaps the thumb down to the interval.
        /// </summary>
        private void MinuteManipulationDrag_ManipulationCompleted(object sender, ManipulationCompletedRoutedEventArgs e)
        {
            RemoveEvents();

            var minuteManipulationDrag = sender as Grid;
            if (minuteManipulationDrag != null)
            {
                //Get the angle
                var rawangle = GetAngle(e.Position, minuteManipulationDrag.RenderSize);
                // No 360° adjustment here; GetSelectedTime turns 360° into 60 minutes, and % 60
                // makes that 0.
                var angleMinute = rawangle;
                _angleMinute = angleMinute;

                //set the value
                SelectedTime = GetSelectedTime();
            }

            AddEvents(true);
        }

        /// <summary>
        /// Records where the hour drag starts, both as a point and as an angle on the 0–720 scale
        /// chosen by the current selection.
        /// </summary>
        private void HourManipulationDrag_ManipulationStarted(object sender, ManipulationStartedRoutedEventArgs e)
        {
            RemoveEvents();

            var hourManipulationDrag = sender as Grid;
            if (hourManipulationDrag != null)
            {
                _pPreviousPointRaw_Hour = e.Position;

                //Calculate the angle
                var angleHour = GetAngle(e.Position, hourManipulationDrag.RenderSize);

                _dtInitialTime = SelectedTime;
                var initialhours = SelectedTime.HasValue ? SelectedTime.Value.Hour : 0;
                // The starting half of the day comes from the selected hour; no selection counts
                // as morning.
                var initialAngle = initialhours < 12 ? 0.0 : 360.0;
                _dInitialTime_Hour_Angle = initialAngle + angleHour;
            }

            AddEvents(true);
        }

        private void HourManipulationDrag_ManipulationDelta(object sender, ManipulationDeltaRoutedEventArgs e)
        {
            RemoveEvents();

            var hourManipulationDrag = sender as Grid;
            if (hourManipulationDrag != null)
            {
                // Seeds the history once per drag with a vector from the drawn hour angle to the
                // start angle, carrying the starting time.
                if (!_bInitialHourAngleAdded)
                {
                    _bInitialHourAngleAdded = true;
                    _lstAngleVectors.Add(new TimeVector(_angleHour, _dInitialTime_Hour_Angle, _dtInitialTime));
                }

                // The latest vector provides the hour that decides whether the new raw angle is
                // morning or afternoon.
                var previousVector = _lstAngleVectors.LastOrDefault();

                if (previousVector != null)
                {
                    var pCurrentPoint = e.Position;

                    // Both angles are raw 0–360 values; the history records raw movement, while
                    // oCompleteHourAngle is moved onto the 0–720 scale.
                    var currentAngle = GetAngle(pCurrentPoint, hourManipulationDrag.RenderSize);

                    var previousAngle = GetAngle(_pPreviousPointRaw_Hour, hourManipulationDrag.RenderSize);

                    var oCompleteHourAngle = currentAngle;

                    if (IsDragClockwise(_lstAngleVectors) == true)
                    {
                        // Clockwise from 22:xx or 23:xx into the first quarter crosses midnight,
                        // so the raw morning angle is kept.
                        if (previousVector.Time.TimeOfDay.Hours < 24 && previousVector.Time.TimeOfDay.Hours > 21 && currentAngle < 90)
                        {
                        }
                        else if ((previousVector.Time.TimeOfDay.Hours > 9 && currentAngle < 90) || (previousVector.Time.TimeOfDay.Hours >= 12 && previousVector.Time.TimeOfDay.Hours < 24))
                        {
                            // E.g. clockwise from 11:xx to 15° gives 375°, which
                            // CaluculateTimeFromAngle turns into 12:30.
                            oCompleteHourAngle = 360 + currentAngle;
                        }
                    }
                    else if (IsDragClockwise(_lstAngleVectors) == false)
                    {
                        // Anticlockwise from 12:xx–14:xx into the last quarter crosses back over
                        // noon, so the raw angle stays in the morning.
                        if ((previousVector.Time.TimeOfDay.Hours >= 12 && previousVector.Time.TimeOfDay.Hours < 15 && currentAngle > 270))
                        {
                        }
                        else if ((previousVector.Time.TimeOfDay.Hours < 3 && currentAngle > 270) || (previousVector.Time.TimeOfDay.Hours >= 12))
                        {
                            // Anticlockwise from before 03:00 into the last quarter crosses back
                            // over midnight into the evening; otherwise an afternoon hour stays
                            // afternoon.
                            oCompleteHourAngle = 360 + currentAngle;
                        }
                    }
                    else
                    {
                        //If null then it has to be in the afternoon
                        if (previousVector.Time.TimeOfDay.Hours >= 12)
                        {
                            oCompleteHourAngle = 360 + currentAngle;
                        }
                    }

                    //calculate the approximate time from the angle
                    DateTime time = CaluculateTimeFromAngle(oCompleteHourAngle, previousVector);
                    // The new vector's time becomes the reference for the next move.
                    _lstAngleVectors.Add(new TimeVector(previousAngle, currentAngle, time));

                    _pPreviousPointRaw_Hour = pCurrentPoint;
                    // Stored on the 0–720 scale so that ManipulationCompleted and later redraws
                    // continue from here.
                    _angleHour = oCompleteHourAngle;

                    // paint the Ring and rotate the transforms
                    SetUIDataAngleHour(oCompleteHourAngle);

                    // only update UI with new hours
                    TimePickerControl.Time = new TimeSpan(time.Hour, TimePickerControl.Time.Minutes, TimePickerControl.Time.Seconds);
                }
            }

            AddEvents(true);
        }

        /// <summary>
        /// Recomputes the angle from the release point and chooses the half of the day from the
        /// last vector, e.g. last 14:xx released at 60° gives 420°, i.e. hour 14.
        /// </summary>
        private void HourManipulationDrag_ManipulationCompleted(object sender, ManipulationCompletedRoutedEventArgs e)
        {
            RemoveEvents();

            var hourManipulationDrag = sender as Grid;
            if (hourManipulationDrag != null)
            {
                var currentAngle = GetAngle(e.Position, hourManipulationDrag.RenderSize);

                var lastvevtor = _lstAngleVectors.LastOrDefault();

                if (lastvevtor != null)
                {
                    //based on the north south east west from the current angle
                    _angleHour = lastvevtor.Time.TimeOfDay.Hours >= 12 ? (currentAngle + 360.0) : currentAngle;
                }

                SelectedTime = GetSelectedTime();
                // Clears the history and the seed flag so the next drag starts fresh; this runs
                // only when the sender is a Grid.
                this.ResetDeltaAngles();
            }

            AddEvents(true);
        }

        /// <summary>
        /// Returns null only for a missing or empty list; otherwise it takes a majority vote of the
        /// vectors' directions, where NoMovement entries count for neither side.
        /// </summary>
        private bool? IsDragClockwise(List<TimeVector> angleVectors)
        {
            if (angleVectors == null || !angleVectors.Any())
                return null;

            if (angleVectors.Count() > 2)
            {
                var oTotalAngleVectorsCount = angleVectors.Count();
                var iDirectionClockWise = angleVectors.Count(x => x.Direction == Direction.ClockWise);
                var iDirectionAntiClockWise = angleVectors.Count(x => x.Direction == Direction.AntiClockWise);

                if (iDirectionClockWise > iDirectionAntiClockWise)
                {
                    return true;
                }

                if (iDirectionClockWise < iDirectionAntiClockWise)
                {
                    return false;
                }

                // Tie breaker for more than two vectors, e.g. [CW, ACW, NoMovement, NoMovement]
                // ties 1–1; the middle (index 4/2 = 2) and last are NoMovement, so the result is
                // false.
                var poDirectionFirst = angleVectors.FirstOrDefault().Direction;
                var poDirectionLast = angleVectors.LastOrDefault().Direction;
                var poDirectionMiddle = angleVectors.ToArray()[Convert.ToInt32(oTotalAngleVectorsCount / 2)].Direction;

                if (poDirectionFirst == poDirectionLast && poDirectionFirst == poDirectionMiddle)
                {
                    return poDirectionFirst == Direction.ClockWise;
                }

                if (poDirectionLast == poDirectionMiddle && poDirectionLast == poDirectionMiddle)
                {
                    return poDirectionLast == Direction.ClockWise;
                }

            }
            // With one or two vectors, or an unresolved tie, the first vector decides; NoMovement
            // reads as not clockwise.
            return angleVectors.FirstOrDefault().Direction == Direction.ClockWise;
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            this.ClearTime();
        }

        private void ClearTime()
        {
            // Setting null redraws both thumbs at the top, zeroes the TimePicker and raises
            // SelectedTimeChanged with null, unless the value was already null.
            RemoveEvents();
            SelectedTime = null;
            AddEvents(true);
        }

        /// <summary>
        /// Brings the hour-drag state back to its pre-drag values; called after each completed hour
        /// drag.
        /// </summary>
        private void ResetDeltaAngles()
        {
            this._dtInitialTime = null;
            this._lstAngleVectors.Clear();
            this._bInitialHourAngleAdded = false;
        }

        /// <summary>
        /// calculate the date from the angle calculated
        /// </summary>
        /// <returns></returns>
        private DateTime GetSelectedTime()
        {
            // E.g. _angleHour 435 gives 14.5, which Math.Round takes to the even 14; 720° gives
            // 24, which % 24 turns to 0.
            var angle = _angleHour / 30;
            // Hour Adjustment
            angle = (int)Math.Round(angle) % 24;
            int hours = (int)angle;

            // Minute Adjustment
            double mangle = _angleMinute / 6;
            //Round the angle's minutes to the nearest minute interval
            int interval = this.GetIntervalValue();
            // Minutes round to the nearest interval, with exact halves going down, e.g. interval
            // 15: 37 gives 30 + 7 = 37, not below 37, so 30, while 38 gives 45.
            int minutes = (int)mangle % 60;
            int minuteInterval = ((int)minutes / interval) * interval;
            var minOffSetForRounding = Math.Floor((double)interval / 2);
            if (minuteInterval + minOffSetForRounding < minutes)
            {
                minuteInterval += interval;
            }

            // A round-up to 60 wraps to 0 without carrying into the hour, e.g. 58 at a 5-minute
            // interval gives 0.
            if (minuteInterval == 60)
                minuteInterval = 0;

            return new DateTime(1, 1, 1, hours, minuteInterval, 0);
        }

        private DateTime CaluculateTimeFromAngle(double completeHourAngle, TimeVector previosTimeVector)
        {
            // The remainder inside the hour step gives the minutes at 2 per degree, while the hour
            // is rounded to the nearest step, e.g. 400° gives 13.33, so 13, and a remainder of 10°
            // gives 13:20.
            var mod_angle = completeHourAngle % 30;

            var calcAngle = completeHourAngle / 30;

            calcAngle = Math.Round(calcAngle);
            int hourcalculated = (int)calcAngle;
            int minutecalculated = (int)(mod_angle * 2);

            // The date is carried from the previous vector so that a day roll can be expressed
            // with AddDays.
            var year = previosTimeVector.Time.Year;
            var month = previosTimeVector.Time.Month;
            var day = previosTimeVector.Time.Day;

            // E.g. 710° gives 23.67, which rounds to 24, so the time becomes 00:40 on the next
            // day.
            if (hourcalculated == 24)
                //Go to the next day
                return new DateTime(year, month, day, 0, minutecalculated, 0).AddDays(1);

            // Allow 12 Hours having priority over 0 Hours
            // special handling to make sure it doesn’t come up with the wrong 12 or 0 Hour
            if (completeHourAngle == 0)
            {
                // At exactly 0°, coming from an hour after 9 gives 12 instead of 0.
                if (previosTimeVector.Time.TimeOfDay.Hours > 9)
                {
                    //Patched up for negative positive angle change fix
                    return new DateTime(year, month, day, 12, minutecalculated, 0);
                }
            }
            else if (completeHourAngle == 360)
            {
                //If the angle is 360 allow hours from 12 to 23 to have priority
                if (previosTimeVector.Time.TimeOfDay.Hours > 21)
                {
                    //Patched up for negative positive angle change fix
                    return new DateTime(year, month, day, 0, minutecalculated, 0);
                }
            }

            // Hours 0–23 come from angles below 705°; at 360° without the special case the result
            // is 12.
            return new DateTime(year, month, day, hourcalculated, minutecalculated, 0);

        }

        /// <summary>
        /// The vlaue passed in is the Touch Point on the clock;
        /// Calculates angle between horizontal line at the middle of the dial and
        /// the angle
        /// </summary>
        /// <param name="touchPoint"></param>
        /// <param name="circleSize"></param>
        /// <returns></returns>
        private double GetAngle(Point touchPoint, Size circleSize)
        {
            // Moves the origin to the centre of the dial and flips the y axis so that up is
            // positive.
            double x = touchPoint.X - (circleSize.Width / 2);
            double y = circleSize.Height - touchPoint.Y - (circleSize.Height / 2);

            // Hypotenuse
            double h = (Math.Sqrt(x * x + y * y));

            // asin returns angle in radians, not degrees
            double angle = (Math.Asin(y / h) * 180 / Math.PI);

            // The arcsine alone gives only -90 to 90 degrees; the quadrant places the angle on a
            // 0–360 clockwise scale from the top.
            eQuadrant quadrant;
            if (x >= 0)
            {
                quadrant = y >= 0 ? eQuadrant.NE : eQuadrant.SE;
            }
            else
            {
                quadrant = y >= 0 ? eQuadrant.NW : eQuadrant.SW;
            }

            switch (quadrant)
            {
                case eQuadrant.NW:
                    // NW: 270 + asin, so a point straight left gives 270 and a point straight up
                    // gives 360.
                    angle = 360 - 90 + angle;
                    break;
                case eQuadrant.NE:
                    // NE, e.g. 200×200 touched at (150, 50) gives x = 50, y = 50, asin 45°, so
                    // 45°.
                    angle = 90 - angle;
                    break;
                case eQuadrant.SW:
                    angle = 270 + angle;
                    break;
                case eQuadrant.SE:
                    // SE: asin is negative, so the result lies in 90–180.
                    angle = 90 - angle;
                    break;
            }

            // Rounded to whole degrees, so 359.6 becomes 360, which the minute handler treats as a
            // special case; a touch exactly at the centre gives 0/0, i.e. NaN.
            angle = Math.Round(angle, 0);
            return angle;
        }

        internal int GetIntervalValue()
        {
            // OneMinute and any value outside the enum fall to the default of 1.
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
        /// Stored in MinuteInterval; GetIntervalValue turns each member into its minute count.
        /// </summary>
        public enum eMinuteInterval
        {
            OneMinute = 0,
            FiveMinute = 1,
            TenMinute = 2,
            FifteenMinute = 3,
            TwentyMinute = 4,
            ThirtyMinute = 5
        }

        /// <summary>
        /// Filled in by TimeVector and counted by IsDragClockwise.
        /// </summary>
        public enum Direction
        {
            ClockWise,
            AntiClockWise,
            NoMovement
        }

        /// <summary>
        /// One step of an hour drag: a raw angle from, a raw angle to, and the time computed at
        /// that step.
        /// </summary>
        public class TimeVector
        {
            public DateTime Time { get; private set; }
            public double Angle { get; private set; }
            public double PreviousAngle { get; private set; }
            public Direction Direction { get; private set; }
            public bool HasCrossedZero { get; private set; }

            public TimeVector(double previousAngle, double currentAngle, DateTime? time)
            {
                this.Angle = currentAngle;
                this.PreviousAngle = previousAngle;

                // With a null time, Time keeps the default DateTime, whose time of day is 00:00.
                if (time.HasValue)
                    this.Time = time.Value;

                // Wrap checks come first, so 350° to 10° counts as clockwise even though 350 is
                // larger than 10.
                if (previousAngle > 270 && currentAngle >= 0 && currentAngle <= 90)
                {
                    Direction = Direction.ClockWise;
                    this.HasCrossedZero = true;
                }
                else if (previousAngle < 90 && currentAngle >= 270)
                {
                    Direction = Direction.AntiClockWise;
                    this.HasCrossedZero = true;
                }
                else if (previousAngle < currentAngle)
                {
                    Direction = Direction.ClockWise;
                }
                else if (previousAngle > currentAngle)
                {
                    Direction = Direction.AntiClockWise;
                }
                else if (previousAngle == currentAngle)
                {
                    Direction = Direction.NoMovement;
                }
            }
        }

        /// <summary>
        /// Quadrants around the dial centre with up as north; only the names are used, in
        /// GetAngle's switch.
        /// </summary>
        private enum eQuadrant
        {
            NW = 2,
            NE = 1,
            SW = 4,
            SE = 3
        }
    }
}
