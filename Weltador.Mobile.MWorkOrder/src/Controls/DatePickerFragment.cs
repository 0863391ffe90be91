using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Utility;

namespace Weltador.Mobile.MWorkOrder.Controls
{
    /// <summary>
    /// Dialog wrapper that returns the chosen day as a DateTime at midnight.
    /// </summary>
    public class DatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        // TAG can be any string of your choice.
        public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();

        private Action<DateTime> _dateSelectedHandler;
        public DateTime CurrentDate;

        public static DatePickerFragment NewInstance(Action<DateTime> onDateSelected, DateTime? currentDate)
        {
            DatePickerFragment frag = new DatePickerFragment();
            frag._dateSelectedHandler = onDateSelected;

            // If date is null, use today's date, otherwise the supplied date.
            frag.CurrentDate = (currentDate != null) ? (DateTime)currentDate : DateTime.Now;
            return frag;
        }
        
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            //Date picker values where specified month is zero based.
            return new DatePickerDialog(Activity, this, CurrentDate.Year,
                CurrentDate.Month - 1, CurrentDate.Day);
        }
        
        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            //Convert values from 0 month to 1 month base.
            DateTime selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
            _dateSelectedHandler?.Invoke(selectedDate);
        }
    }
}
