/*
 * Offers a combined date and time picker for a Field in one of two forms. When the app parameters
 * enable Syncfusion, OnCreateView returns a wheel picker with Clear, Cancel and OK buttons in its
 * footer, and OK parses the chosen columns into the field. Otherwise the content comes from
 * OnCreateDialog, an AlertDialog holding a CalendarView and a TimePicker. Their change events keep
 * the year, month, day, hour and minute fields current, and OK turns them into the field's value
 * and notifies the field. Those fields are saved to the bundle so a recreated dialog shows the
 * user's pick. Their month is 0-based as in the Android views, except after the wheel OK path.
 */
using System;
using System.Globalization;
using System.Collections;
using Android;
using Android.Widget;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Android.App;
using WelriVio.UI.Controls;
using Android.Graphics;
using Android.Content;
using System.Collections.ObjectModel;
using WelriVio.Framework;
using WelriVio.Services.Parameters;
using IAppParameters = WelriVio.Framework.Parameters.IAppParameters;
using Android.Util;
using Android.Text.Format;
using WelriVio.Localization;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace WelriVio.UI.Fields
{
	internal class DateTimePickerFragment : DialogFragment
	{
		private readonly Field _field;
		public const string YearKey = "Year";
		public const string MonthKey = "Month";
		public const string DayKey = "Day";
		public const string HourKey = "Hour";
		public const string MinuteKey = "Minute";

		private SyncfusionPickerControl _picker;
		int _year, _month, _day, _hour, _minute;
		/// <summary>
		/// Set once the calendar has been positioned from saved state or from the field's value, so
		/// the later branches in OnCreateDialog do not move it again.
		/// </summary>
		bool _dateLoaded;
		/// <summary>
		/// Epoch used to turn a date into the millisecond count that CalendarView.SetDate takes.
		/// </summary>
		DateTime _startDate = new DateTime(1970, 1, 1);

		public DateTimePickerFragment(Field field)
		{
			// Retaining the instance keeps _field and the picked values alive when the activity is
			// recreated.
			this.RetainInstance = true;
			_field = field;
		}
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The wheel path needs IAppParameters to resolve and to report Syncfusion as enabled.
			// In every other case the base view is returned, and the dialog from OnCreateDialog
			// supplies the content.
			if (Framework.Resolver.TryResolve<IAppParameters>(out var appParameters) &&
				appParameters.IsSyncfusionEnabled())
			{
				LinearLayout linearLayout = new LinearLayout(this.Context);
				linearLayout.Orientation = Android.Widget.Orientation.Horizontal;
				linearLayout.SetGravity(GravityFlags.Center);
				linearLayout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

				_picker = new SyncfusionPickerControl(this.Context, SyncFusionPickerType.DateTime);
				_picker.ColumnHeaderHeight = 70;
				_picker.PickerMode = Com.Syncfusion.SfPicker.PickerMode.Dialog;
				_picker.PickerHeight = 400;
				_picker.PickerWidth = 300;
				_picker.BackgroundColor = Color.White;

				// Clear is offered only for fields that are not required, so a required field
				// cannot be emptied from the wheel.
				if (!_field.ActualIsRequired)
				{
					Button clearButton = new Button(this.Context);
					clearButton.Text = Strings.Clear;
					clearButton.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
					clearButton.Click += PickerControl_ClearButtonClicked;
					linearLayout.AddView(clearButton);
				}

				Button cancelButton = new Button(this.Context);
				cancelButton.Text = Strings.Cancel;
				cancelButton.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
				cancelButton.Click += PickerControl_CancelButtonClicked;
				linearLayout.AddView(cancelButton);

				Button okButton = new Button(this.Context);
				okButton.Text = Strings.Ok;
				okButton.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
				okButton.Click += PickerControl_OkButtonClicked;
				linearLayout.AddView(okButton);

				_picker.FooterView = linearLayout;

				float heightInPixels = this.Resources.DisplayMetrics.HeightPixels;
				// The picker takes the full width and 60% of the screen height, so a
				// 2000-pixel-tall screen gives 1200 pixels.
				_picker.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)(heightInPixels * 0.6));

				// The wheels start on the field's DateTime when it holds one, otherwise on now.
				var initialDate = DateTime.Now;

				if (_field.HasValue && _field.Value is DateTime)
				{
					initialDate = (DateTime)_field.Value;
					_picker.SelectedItem = new ObservableCollection<object>(SyncFusionPickerHelper.SetSelectedDate(initialDate, SyncFusionPickerType.DateTime));
				}
				else
				{
					_picker.SelectedItem = new ObservableCollection<object>(SyncFusionPickerHelper.SetSelectedDate(initialDate, SyncFusionPickerType.DateTime));
				}

				_picker.IsOpen = true;

				return _picker;
			}
			else
			{
				return base.OnCreateView(inflater, container, savedInstanceState);
			}
		}
		private void PickerControl_ClearButtonClicked(object sender, EventArgs e)
		{
			_field.Value = null;
			Dismiss(); // close the picker.
		}

		private void PickerControl_OkButtonClicked(object sender, EventArgs e)
		{
			// Columns are read by position: the abbreviated month name parsed in the current
			// culture, then day, year, hour and minute. "Mar" gives month 3, which is already
			// 1-based, so no adjustment is applied when the DateTime is built below.
			_month = DateTime.ParseExact((_picker.SelectedItem as IList)![0].ToString(), "MMM", CultureInfo.CurrentCulture).Month;
			_day = Int32.Parse((_picker.SelectedItem as IList)![1].ToString());
			_year = Int32.Parse((_picker.SelectedItem as IList)![2].ToString());
			_hour = Int32.Parse((_picker.SelectedItem as IList)![3].ToString());
			_minute = Int32.Parse((_picker.SelectedItem as IList)![4].ToString());

			FixZeroDate();

			// Seconds are always 0 for a picked value, and the field is not notified on this path.
			_field.Value = new DateTime(_year, _month, _day, _hour, _minute, 0);
			Dismiss(); // close the picker.
		}

		private void PickerControl_CancelButtonClicked(object sender, EventArgs e)
		{
			// close the picker.
			Dismiss();
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			// Reset on every build so that the positioning steps below start fresh.
			_dateLoaded = false;

			var date = DateTime.Now;

			if (_field.HasValue && _field.Value is DateTime)
			{
				date = (DateTime)_field.Value;
			}

			var dialog = View.Inflate(Activity, Resource.Layout.DateTimePicker, null);

			var timePicker = dialog.FindViewById<TimePicker>(Resource.Id.time_picker);
			timePicker.SetIs24HourView(DateFormat.Is24HourFormat(Activity));
			timePicker.SetTime(date.TimeOfDay);
			// Seeding hour and minute means a state save made before any time change still stores
			// the time shown.
			_hour = date.Hour;
			_minute = date.Minute;

			timePicker.TimeChanged += TimePicker_TimeChanged;

			var datePicker = dialog.FindViewById<CalendarView>(Resource.Id.date_picker);
			// DateChange is the only source of the picked day, month and year after the initial
			// positioning. It is unsubscribed in OnDateTimeSet.
			datePicker.DateChange += DatePicker_DateChange;

			// Workaround to fix lost dialog sizing on API levels < 23:
			// https://stackoverflow.com/a/37769540
			if (Build.VERSION.SdkInt < BuildVersionCodes.M)
			{
				var layoutParams = datePicker.LayoutParameters;
				if (layoutParams.Width != ViewGroup.LayoutParams.MatchParent)
				{
					layoutParams.Width = Context.Resources.DisplayMetrics.WidthPixels / 2;
				}
				if (layoutParams.Height != ViewGroup.LayoutParams.MatchParent)
				{
					layoutParams.Height = Context.Resources.DisplayMetrics.HeightPixels / 2;
				}
				datePicker.LayoutParameters = layoutParams;
			}

			var dateTimePickerDialog = new AlertDialog.Builder(Activity).Create();
			dateTimePickerDialog.SetButton((int)DialogButtonType.Positive, Strings.Ok, (object sender, Android.Content.DialogClickEventArgs args) =>
			{
				// The value is written before the field is notified, so the field already holds it
				// when told the interaction finished.
				OnDateTimeSet(timePicker, datePicker);

				_field.NotifyInteractionFinished();
			});

			dateTimePickerDialog.SetButton((int)DialogButtonType.Negative, Strings.Cancel, (object sender, Android.Content.DialogClickEventArgs args) =>
			{
				dateTimePickerDialog.Dismiss();
			});

			//restored picker dialog should show what user picked, not time.now
			if (savedInstanceState != null)
			{
				// GetInt returns 0 for a missing key, and FixZeroDate then turns a 0 day into
				// today.
				_year = savedInstanceState.GetInt(YearKey);
				_month = savedInstanceState.GetInt(MonthKey);
				_day = savedInstanceState.GetInt(DayKey);

				FixZeroDate();

				var dateloadedinms = new DateTime(_year, _month + 1, _day);
				// Ticks since 1970-01-01 are divided by ticks per millisecond, so 1970-01-02 gives
				// 86,400,000.
				var resdate = (dateloadedinms.Ticks - _startDate.Ticks) / TimeSpan.TicksPerMillisecond;

				// Moves the calendar to the date without animating or centering it.
				datePicker.SetDate(resdate, false, false);
				_dateLoaded = true;

				_hour = savedInstanceState.GetInt(HourKey);
				_minute = savedInstanceState.GetInt(MinuteKey);
				timePicker.SetTime(new TimeSpan(_hour, _minute, 0));
			}

			if (_field.Value != null)
			{
				dateTimePickerDialog.SetButton((int)DialogButtonType.Neutral, Strings.Clear, OnClear);
			}

			//if set the date
			if (_field.Value != null && !_dateLoaded)
			{
				// Reached only when no saved state positioned the calendar. Copies the field's
				// date into the fields and converts the month to 0-based.
				_day = date.Day;
				_month = date.Month - 1;
				_year = date.Year;

				var dateloadedinms = new DateTime(_year, _month + 1, _day);
				var resdate = (dateloadedinms.Ticks - _startDate.Ticks) / TimeSpan.TicksPerMillisecond;

				datePicker.SetDate(resdate, false, false);
				_dateLoaded = true;
			}

			//if no date at all
			if (_field.Value == null && !_dateLoaded)
			{
				// On a fresh instance the fields are still 0, so this shows today; a retained
				// instance keeps whatever was last picked.
				FixZeroDate();

				var dateloadedinms = new DateTime(_year, _month + 1, _day);
				var resdate = (dateloadedinms.Ticks - _startDate.Ticks) / TimeSpan.TicksPerMillisecond;

				datePicker.SetDate(resdate, false, false);
			}
			dateTimePickerDialog.SetCanceledOnTouchOutside(false);
			dateTimePickerDialog.SetView(dialog);
			return dateTimePickerDialog;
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

			// The time is read from the TimePicker itself rather than from _hour and _minute. The
			// date comes from the fields, whose 0-based month is raised by one.
			_field.Value = new DateTime(_year, _month + 1, _day, time.Hours, time.Minutes, 0);
			datePicker.DateChange -= DatePicker_DateChange;
		}

		private void OnClear(object sender, DialogClickEventArgs args)
		{
			_field.Value = null;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			// The saved values come from the dialog's change handlers or from the wheel OK parse,
			// whichever ran last.
			outState.PutInt(YearKey, _year);
			outState.PutInt(MonthKey, _month);
			outState.PutInt(DayKey, _day);
			outState.PutInt(HourKey, _hour);
			outState.PutInt(MinuteKey, _minute);

			base.OnSaveInstanceState(outState);
		}

		public override void OnDestroyView()
		{
			// Detaches the dismiss listener before the base teardown, so the dialog's dismissal
			// while the view is destroyed does not reach this fragment's dismiss handling.
			if (Dialog != null)
			{
				Dialog.SetOnDismissListener(null);
			}
			base.OnDestroyView();
		}

		void FixZeroDate()
		{
			var date = DateTime.Now;

			// A day of 0 means nothing has set the date yet, so today is used, with the month
			// stored 0-based.
			if (_day == 0)
			{
				_day = date.Day;
				_month = date.Month - 1;
				_year = date.Year;
			}
		}
	}
}
