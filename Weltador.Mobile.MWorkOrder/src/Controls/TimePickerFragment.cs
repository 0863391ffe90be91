/*
 * A dialog fragment that shows an Android time picker, starting from a given time or, if none is
 * given, the current time. The chosen hour and minute are combined with the date part of that
 * starting time and passed to the callback.
 */
using System;

using Android.OS;
using Android.App;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Utility;

namespace Weltador.Mobile.MWorkOrder.Controls
{
    public class TimePickerFragment : DialogFragment, TimePickerDialog.IOnTimeSetListener
    {
        public static readonly string TAG = "X:" + typeof(TimePickerDialog).Name.ToUpper();
        private Action<DateTime> _timeSelectedHandler;
        public DateTime CurrentTime;

        public static TimePickerFragment NewInstance(Action<DateTime> onTimeSelected, DateTime? currentTime)
        {
            TimePickerFragment frag = new TimePickerFragment();
            frag._timeSelectedHandler = onTimeSelected;
            frag.CurrentTime = (currentTime != null) ? (DateTime)currentTime : DateTime.Now;
            return frag;
        }
      
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The final true argument opens the picker in 24-hour view.
            return new TimePickerDialog(Activity, this, CurrentTime.Hour,
                CurrentTime.Minute, true);
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            // The date comes from CurrentTime and the seconds are set to zero. For example, a
            // start of 10:15:42 on some day and a pick of 14:05 give 14:05:00 on that same day.
            var selectedTime = new DateTime(CurrentTime.Year, CurrentTime.Month,
                        CurrentTime.Day, hourOfDay, minute, 0);
            _timeSelectedHandler?.Invoke(selectedTime);
        }
    }
}
