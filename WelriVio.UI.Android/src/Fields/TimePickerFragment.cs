/*
 * Lets the user pick a time of day for a Field and writes it onto the field's existing date, or
 * onto today when the field holds no DateTime. When Syncfusion is enabled in the app parameters,
 * OnCreateView returns a wheel picker with Clear, Cancel and OK footer buttons. Otherwise
 * OnCreateDialog builds an AlertDialog around a spinner TimePicker whose change events track the
 * hour and minute. Those two values go into the saved state bundle so a recreated dialog reopens
 * on the user's pick, and the instance is retained across configuration changes.
 */
using WelriVio.Framework;
using WelriVio.Services.Parameters;
using IAppParameters = WelriVio.Framework.Parameters.IAppParameters;
using WelriVio.UI.Controls;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using Android.App;
using System.Collections.ObjectModel;
using System.Collections;
using Android.Graphics;
using Android.Text.Format;
using Android.Util;
using WelriVio.Localization;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace WelriVio.UI.Fields
{

    internal class TimePickerFragment : DialogFragment
	{
		private readonly Field _field;
		public const string HourKey = "Hour";
		public const string MinuteKey = "Minute";

		private SyncfusionPickerControl _picker;

		int _hour, _minute;

		public TimePickerFragment(Field field)
		{
			// Retaining the instance keeps _field and the tracked hour and minute alive when the
			// activity is recreated.
			this.RetainInstance = true;
			_field = field;
		}
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The wheel path needs IAppParameters to resolve and to report Syncfusion as enabled;
			// otherwise the dialog from OnCreateDialog supplies the content.
			if (Framework.Resolver.TryResolve<IAppParameters>(out var appParameters) &&
				appParameters.IsSyncfusionEnabled())
			{
				LinearLayout linearLayout = new LinearLayout(this.Context);
				linearLayout.Orientation = Android.Widget.Orientation.Horizontal;
				linearLayout.SetGravity(GravityFlags.Center);
				linearLayout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

				_picker = new SyncfusionPickerControl(this.Context, SyncFusionPickerType.Time);
				_picker.ColumnHeaderHeight = 70;
				_picker.PickerMode = Com.Syncfusion.SfPicker.PickerMode.Dialog;
				_picker.PickerHeight = 400;
				_picker.PickerWidth = 300;

				_picker.BackgroundColor = Color.White;

				// Clear is offered only for fields that are not required.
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
				// The picker takes the full width and 60% of the screen height.
				_picker.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)(heightInPixels * 0.6));

				// The wheels start on the field's time when it holds a DateTime, otherwise on the
				// current time.
				var initialDate = DateTime.Now;

				if (_field.HasValue && _field.Value is DateTime)
				{
					initialDate = (DateTime)_field.Value;
					_picker.SelectedItem = new ObservableCollection<object>(SyncFusionPickerHelper.SetSelectedDate(initialDate, SyncFusionPickerType.Time));
				}
				else
				{
					 _picker.SelectedItem = new ObservableCollection<object>(SyncFusionPickerHelper.SetSelectedDate( initialDate, SyncFusionPickerType.Time));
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
			var date = DateTime.Now;
			if (_field.HasValue && _field.Value is DateTime)
			{
				date = (DateTime)_field.Value;
			}
			// Column 0 holds the hour and column 1 the minute, and both are parsed as integers.
			_hour = Int32.Parse((_picker.SelectedItem as IList)![0].ToString());
			_minute = Int32.Parse((_picker.SelectedItem as IList)![1].ToString());

			// The wheel path stamps the picked time onto the field's existing date when there is
			// one, otherwise onto today.
			_field.Value = new DateTime(date.Year, date.Month, date.Day, _hour, _minute, 0);
			Dismiss(); // close the picker.
		}

		private void PickerControl_CancelButtonClicked(object sender, EventArgs e)
		{
			// close the picker.
			Dismiss();
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			var date = DateTime.Now;

			if (_field.HasValue && _field.Value is DateTime)
			{
				date = (DateTime)_field.Value;
			}

			var dialog = View.Inflate(Activity, Resource.Layout.TimePicker, null);
			TimePicker timePicker = new TimePicker(Activity);
			timePicker = dialog.FindViewById<TimePicker>(Resource.Id.time_pickerSpinner);
			// The 12- or 24-hour display follows the device setting.
			timePicker.SetIs24HourView(DateFormat.Is24HourFormat(Activity));
			// A restored dialog shows the time the user had picked, not the field's time or now.
			// If the time was not changed before saving, hour and minute hold the initial time.
			if (savedInstanceState != null)
			{
				timePicker.SetTime(new TimeSpan(savedInstanceState.GetInt(HourKey), savedInstanceState.GetInt(MinuteKey), 0));
			}
			else
			{
				// Seeding hour and minute means a save made before any change still stores the
				// time shown.
				timePicker.SetTime(date.TimeOfDay);
				_hour = date.Hour;
				_minute = date.Minute;
			}
			

			// Keeps _hour and _minute current for OnSaveInstanceState. The handler is removed
			// again in OnTimeSet.
			timePicker.TimeChanged += TimePicker_TimeChanged;

			var timePickerDialog = new AlertDialog.Builder(Activity).Create();
			timePickerDialog.SetButton((int)DialogButtonType.Positive, Strings.Ok, (object sender, DialogClickEventArgs args) =>
			{
				// The value is set before the field is notified, so the field already holds it
				// when told the interaction finished.
				OnTimeSet(timePicker);

				_field.NotifyInteractionFinished();
			});

			timePickerDialog.SetButton((int)DialogButtonType.Negative, Strings.Cancel, (object sender, DialogClickEventArgs args) =>
			{
				timePickerDialog.Dismiss();
			});

			// Clear appears only when the field has a value; it sets null without notifying the
			// field.
			if (_field.HasValue)
			{
				timePickerDialog.SetButton((int)DialogButtonType.Neutral, Strings.Clear, (object sender, DialogClickEventArgs args) =>
				{
					_field.Value = null;
				});
			}
			timePickerDialog.SetCanceledOnTouchOutside(false);
			timePickerDialog.SetView(dialog);
			return timePickerDialog;
		}

		private void TimePicker_TimeChanged(object sender, TimePicker.TimeChangedEventArgs e)
		{
			_hour = e.HourOfDay;
			_minute = e.Minute;
		}

		public void OnTimeSet(TimePicker view)
		{
			var date = DateTime.Now;

			if (_field.HasValue && _field.Value is DateTime)
			{
				date = (DateTime)_field.Value;
			}

			var time = view.GetTime();
			// Seconds are reset to 0, so a field holding 09:10:45 on some day and set to 14:30
			// becomes 14:30:00 on that same day.
			_field.Value = new DateTime(date.Year, date.Month, date.Day, time.Hours, time.Minutes, 0);

			// Unsubscribing after the value is written stops further updates to the tracked time.
			view.TimeChanged -= TimePicker_TimeChanged;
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
		public override void OnSaveInstanceState(Bundle outState)
		{
			// Stores the tracked hour and minute, which OnCreateDialog reads back when the dialog
			// is recreated.
			outState.PutInt(HourKey, _hour);
			outState.PutInt(MinuteKey, _minute);


			base.OnSaveInstanceState(outState);
		}

		private void OnClear(object sender, DialogClickEventArgs args)
		{
			_field.Value = null;
		}
	}
}
