using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using WelriVio.Localization;
using WelriVio.Utility;

namespace WelriVio.UI.Controls;

/// <summary>
/// Helper class to assist with syncfusion rotatorpicker configuration
/// </summary>
public static class SyncFusionPickerHelper
{
	#region Constants

	/// <summary>
	/// We are constraining the height of the picker as the default height will be set to the height of whole page that will not look good.
	/// </summary>
	public const int PickerHeight = 400;

	/// <summary>
	/// We are constraining the width of the picker as the default height will be set to the width of whole page that will not look good.
	/// </summary>
	public const int PickerWidth = 300;

	/// <summary>
	/// Height of the Column headers, default value is 30. But it is too small to display text, so increased to 70.
	/// </summary>
	public const int ColumnHeaderHeight = 70;

	/// <summary>
	/// Populates the collection which we want to pre-select.
	/// In case of DateTime, to pre-select a date we will need MMM, dd, yyyy.
	/// </summary>
	/// <param name="pickerType"><para>Type of picker that is to be rendered.</para></param>
	/// <returns></returns>
	public static ObservableCollection<object> GetTodayCollection(SyncFusionPickerType pickerType)
	{
		var selectedCollection = new ObservableCollection<object>();
		if (pickerType == SyncFusionPickerType.Date || pickerType == SyncFusionPickerType.DateTime)
		{
			selectedCollection.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(DateTime.Now.Date.Month));
			if (DateTime.Now.Date.Day < 10)
				selectedCollection.Add("0" + DateTime.Now.Date.Day.ToString());
			else
				selectedCollection.Add(DateTime.Now.Date.Day.ToString());
			selectedCollection.Add(DateTime.Now.Date.Year.ToString());
		}

		// A Date picker has no hour and minute columns.
		if (pickerType == SyncFusionPickerType.Date)
			return selectedCollection;

		// Hour and minute are zero-padded to two digits like the column values, so 9:05 gives "09"
		// and "05".
		selectedCollection.Add(DateTime.Now.Hour.ToString("00"));
		selectedCollection.Add(DateTime.Now.Minute.ToString("00"));
		return selectedCollection;
	}

	/// <summary>
	/// Populates the headers for the column generated for the picker.
	/// </summary>
	/// <param name="pickerType"><para>Type of picker that is to be rendered.</para></param>
	/// <returns></returns>
	public static ObservableCollection<string> GetHeaders(SyncFusionPickerType pickerType)
	{
		var headerValues = new ObservableCollection<string>();
		// Month, day and year headers are added for Date and DateTime, hour and minute for Time and
		// DateTime, so they line up with the columns.
		if (pickerType == SyncFusionPickerType.Date || pickerType == SyncFusionPickerType.DateTime)
		{
			headerValues.Add(Strings.Month);
			headerValues.Add(Strings.Day);
			headerValues.Add(Strings.Year);
		}
		if (pickerType != SyncFusionPickerType.Date)
		{
			headerValues.Add(Strings.Hour);
			headerValues.Add(Strings.Minute);
		}

		return headerValues;
	}
	#endregion

	#region Methods
	/// <summary>
	/// Populates text which needs to be displayed on top of the DateTimeRotator Picker.
	/// </summary>
	/// <param name="pickerType">Type of picker to be rendered.</param>
	/// <returns></returns>
	public static string GetHeaderText(SyncFusionPickerType pickerType)
	{
		switch (pickerType)
		{
			case SyncFusionPickerType.DateTime:
				return Strings.SelectADateAndTime;

			case SyncFusionPickerType.Date:
				return Strings.SelectADate;

			case SyncFusionPickerType.Time:
				return Strings.SelectATime;

			default:
				return Strings.SelectADateAndTime;
		}
	}

	/// <summary>
	/// Populates all the columns to be displayed in the Picker.
	/// </summary>
	/// <param name="pickerType"></param>
	/// <returns></returns>
	public static ObservableCollection<object> PopulateDateTimeCollections(SyncFusionPickerType pickerType)
	{
		var superCollection = new ObservableCollection<object>();
		var yearCollection = new ObservableCollection<object>();
		var monthCollection = new ObservableCollection<object>();
		var abbrMonths = new Dictionary<string, string>();
		var days = new ObservableCollection<object>();
		var hours = new ObservableCollection<object>();
		var mins = new ObservableCollection<object>();

		for (int i = 1; i <= 12; i++)
		{
			// Two months can share an abbreviation in some cultures; the check keeps Add from
			// throwing on the duplicate key.
			if (!abbrMonths.ContainsKey(CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(i)))
			{
				abbrMonths.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(i), CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(i));
			}
			monthCollection.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(i));
		}

		// Years run from 1900 to 2049; 2050 is excluded by the strict comparison.
		for (int i = 1900; i < 2050; i++)
		{
			yearCollection.Add(i.ToString());
		}

		// Days are sized for the current month until UpdateDays replaces them after a month or
		// year change.
		for (int i = 1; i <= DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month); i++)
		{
			if (i < 10)
				days.Add("0" + i.ToString());
			else
				days.Add(i.ToString());
		}

		for (int i = 0; i < 24; i++)
		{
			if (i < 10)
				hours.Add("0" + i.ToString());
			else
				hours.Add(i.ToString());
		}

		for (int i = 0; i < 60; i++)
		{
			if (i < 10)
				mins.Add("0" + i.ToString());
			else
				mins.Add(i.ToString());
		}
		// Column order here must match the order of GetHeaders and SetSelectedDate, and UpdateDays
		// relies on month, day, year sitting at indices 0, 1 and 2.
		switch (pickerType)
		{
			case SyncFusionPickerType.DateTime:
				superCollection.Add(monthCollection);
				superCollection.Add(days);
				superCollection.Add(yearCollection);
				superCollection.Add(hours);
				superCollection.Add(mins);
				break;
			case SyncFusionPickerType.Date:
				superCollection.Add(monthCollection);
				superCollection.Add(days);
				superCollection.Add(yearCollection);
				break;
			case SyncFusionPickerType.Time:
				superCollection.Add(hours);
				superCollection.Add(mins);
				break;
		}

		return superCollection;
	}

	/// <summary>
	/// The duplicate check looks up the full month name while the key added is the abbreviation, so
	/// a repeated abbreviation still throws.
	/// </summary>
	private static Dictionary<string, string> PopulateMonths()
	{
		Dictionary<string, string> AbbreviatedMonths = new Dictionary<string, string>();
		for (int i = 1; i <= 12; i++)
		{
			if (!AbbreviatedMonths.ContainsKey(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(i)))
			{
				AbbreviatedMonths.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(i),
					CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(i));
			}
		}
		return AbbreviatedMonths;
	}

	/// <summary>
	/// Update Days collection whenever a user changes value in Month or year columns.
	/// </summary>
	/// <param name="date"><para>The collection for data columns.</para></param>
	/// <param name="oldValue"><para>The old values of rotator.</para></param>
	/// <param name="newValue"><para>The new value of rotator.</para></param>
	/// <returns></returns>
	public static ObservableCollection<object> UpdateDays(ObservableCollection<object> date, object oldValue, object newValue)
	{
		try
		{
			var valueChanged = false;
			//Check if the value that has changed is in month or year column.
			if (oldValue != null && newValue != null && (oldValue as IList).Count > 0 && (newValue as IList).Count > 0)
			{
				// Only the month (index 0) and year (index 2) columns are compared, so a change to
				// day, hour or minute leaves the days column alone.
				if ((oldValue as IList)[0] != (newValue as IList)[0] || (oldValue as IList)[2] != (newValue as IList)[2])
				{
					valueChanged = true;
				}
				
			}


			if (valueChanged)
			{
				//Repopulate the days to match new month and year selected.
				var days = new ObservableCollection<object>();

				// Parsing with "MMM" in the current culture matches the month names built from the
				// same culture, so a culture change between build and update makes this throw and
				// the catch keeps the old days.
				var month = DateTime.ParseExact((newValue as IList)[0].ToString(), "MMM", CultureInfo.CurrentCulture).Month;
				var year = Int32.Parse((newValue as IList)[2].ToString());

				// For February 2024 this yields 29 entries, "01" to "29"; for February 2023 it
				// yields 28.
				for (int i = 1; i <= DateTime.DaysInMonth(year, month); i++)
				{
					if (i < 10)
						days.Add("0" + i.ToString());
					else
						days.Add(i.ToString());
				}

				//Replace days collection only if we have days to replace with. Else don't replace existing collection.
				if (days.Count > 0)
				{
					// Index 1 is the days column for Date and DateTime layouts; the collection is
					// changed in place and also returned.
					date.RemoveAt(1);
					date.Insert(1, days);
					return date;
				}
			}
		}
		catch (Exception ex)
		{
			// Any parse or index failure is logged and the unchanged collection is returned, so
			// the picker keeps working.
			Logger.Current.Error(ex.Message);
		}
		return date;
	}

	/// <summary>
	/// Populate values that we need to set to a column.
	/// </summary>
	/// <param name="date"><para>DateTime date.</para></param>
	/// <param name="pickerType"><para>Picker type being rendered.</para></param>
	/// <returns></returns>
	public static ObservableCollection<object> SetSelectedDate(DateTime date, SyncFusionPickerType pickerType)
	{
		var selectedValues = new ObservableCollection<object>();
		if (pickerType == SyncFusionPickerType.Date || pickerType == SyncFusionPickerType.DateTime)
		{
			// "MMM" formats with the current culture, matching the month column values.
			selectedValues.Add(date.ToString("MMM"));
			if (date.Day < 10)
			{
				selectedValues.Add("0" + date.Day.ToString());
			}
			else
			{
				selectedValues.Add(date.Day.ToString());
			}
			selectedValues.Add(date.Year.ToString());
		}
		// A Date picker has no hour and minute columns.
		if (pickerType == SyncFusionPickerType.Date)
		{
			return selectedValues;
		}
		// Hour and minute are zero-padded to two digits, so 7:05 gives "07" and "05", matching the
		// column entries.
		if (date.Hour < 10)
		{
			selectedValues.Add("0" + date.Hour.ToString());

		}
		else
		{
			selectedValues.Add(date.Hour.ToString());
		}
		if (date.Minute < 10)
		{
			selectedValues.Add("0" + date.Minute.ToString());
		}
		else
		{
			selectedValues.Add(date.Minute.ToString());
		}

		return selectedValues;
	}
	#endregion
}
