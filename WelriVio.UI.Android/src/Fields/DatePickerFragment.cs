/*
 * Lets the user pick a date for a Field through Android's DatePickerDialog, which opens on the
 * field's current DateTime or on today. When a day is chosen, OnDateSet builds the new value from
 * that day plus the time of day already in the field, or the current time when the field has none.
 * It then tells the field the interaction is over. A neutral Clear button appears only when the
 * field holds a value, and it sets the value to null. The instance is retained across
 * configuration changes, and its year, month, day, hour and minute fields are written to the saved
 * state bundle.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.Fragment.App;
using System;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace WelriVio.UI.Fields
{
    class DatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        private readonly Field _field;

        int _year, _month, _day, _hour, _minute;
        private const string YearKey = "Year";
        private const string MonthKey = "Month";
        private const string DayKey = "Day";
        private const string HourKey = "Hour";
        private const string MinuteKey = "Minute";
        public DatePickerFragment(Field field)
        {
            // Retaining the instance keeps the _field reference alive when the activity is
            // recreated, since the constructor is the only place it is set.
            this.RetainInstance = true;
            _field = field;
        }
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var date = DateTime.Now;

            if (_field.HasValue && _field.Value is DateTime)
            {
                date = (DateTime)_field.Value;
            }

            // DatePickerDialog counts months from 0 while DateTime counts from 1, hence the minus
            // one, so March goes in as 2.
            var datePicker = new DatePickerDialog(Activity, this, date.Year, date.Month - 1, date.Day); ;

            if (_field.Value != null)
            {
                datePicker.SetButton((int)DialogButtonType.Neutral, Localization.Strings.Clear, OnClear);
            }
            datePicker.SetCanceledOnTouchOutside(false);
            return datePicker;
        }

        private void OnClear(object sender, DialogClickEventArgs args)
        {
            _field.Value = null;
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            var date = DateTime.Now;

            if (_field.HasValue && _field.Value is DateTime)
            {
                date = (DateTime)_field.Value;
            }
            // Adds one back to the dialog's 0-based month. Hour, minute and second all come from
            // the kept time, so a field at 14:30:15 moved to another day stays at 14:30:15.
            _field.Value = new DateTime(year, monthOfYear + 1, dayOfMonth, date.Hour, date.Minute, date.Second);
            _field.NotifyInteractionFinished();
        }
        public override void OnDestroyView()
        {
            if (Dialog != null)
            {
                // Detaches the dismiss listener before the base teardown, so the dialog's
                // dismissal while the view is destroyed does not reach this fragment's dismiss
                // handling.
                Dialog.SetOnDismissListener(null);
            }
            base.OnDestroyView();
        }
        private void TimePicker_TimeChanged(object sender, TimePicker.TimeChangedEventArgs e)
        {
            _hour = e.HourOfDay;
            _minute = e.Minute;
        }

        private void DatePicker_DateChange(object sender, CalendarView.DateChangeEventArgs e)
        {
            _day = e.DayOfMonth;
            _month = e.Month;
            _year = e.Year;
        }

        public void OnDateTimeSet(TimePicker timePicker, CalendarView datePicker)
        {
            var date = DateTime.Now;

            FixZeroDate();

            var time = timePicker.GetTime();

            // The stored month is 0-based like the Android pickers, so it is raised by one;
            // seconds are always 0.
            _field.Value = new DateTime(_year, _month + 1, _day, time.Hours, time.Minutes, 0);
            datePicker.DateChange -= DatePicker_DateChange;
        }
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutInt(YearKey, _year);
            outState.PutInt(MonthKey, _month);
            outState.PutInt(DayKey, _day);
            outState.PutInt(HourKey, _hour);
            outState.PutInt(MinuteKey, _minute);

            base.OnSaveInstanceState(outState);
        }
        /// <summary>
        /// Fills the date fields with today when the day is still 0, the value they hold before
        /// anything sets them. The month is stored 0-based to match the Android pickers.
        /// </summary>
        void FixZeroDate()
        {
            var date = DateTime.Now;

            if (_day == 0)
            {
                _day = date.Day;
                _month = date.Month - 1;
                _year = date.Year;
            }

        }

    }
}
