// Stand-in for the other Android.Widget pieces: toasts and popups (recorded for the host), search view, date/time pickers, calendar.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	/// <summary>A shown toast stays in Device.Toasts until the host has printed it.</summary>
	public class Toast : Java.Lang.Object
	{
		public Toast(Context context) { Context = context; }

		public Context Context { get; }
		public View View { get; set; }
		public ToastLength Duration { get; set; }
		public string Text { get; private set; }

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { Text = text, Duration = duration };
		public void Show() => Device.Toasts.Add(this);
	}

	public class PopupMenu : Java.Lang.Object
	{
		private readonly Context _context;
		private IOnMenuItemClickListener _listener;

		public PopupMenu(Context context, View anchor) : this(context, anchor, GravityFlags.NoGravity) { }

		/// <summary>
		/// The gravity argument is ignored here, unlike Android, where it aligns the popup against
		/// the anchor.
		/// </summary>
		public PopupMenu(Context context, View anchor, GravityFlags gravity)
		{
			_context = context;
			Anchor = anchor;
			Menu = new Views.Menu(context);
		}

		public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
		public event EventHandler<DismissEventArgs> DismissEvent;

		public View Anchor { get; }
		public IMenu Menu { get; }
		internal PopupHelper Popup { get; } = new PopupHelper();

		/// <summary>The list popup behind the menu.</summary>
		internal sealed class PopupHelper : Java.Lang.Object
		{
			public bool ForceShowIcon { get; private set; }
			public void SetForceShowIcon(bool forceShowIcon) => ForceShowIcon = forceShowIcon;
		}

		public void Show() => Device.OpenMenu = new PopupMenuState(Menu, Pick, Dismiss);

		private bool Pick(IMenuItem item)
		{
			var handled = item is Views.MenuItem m && m.RunClickListener();
			if (!handled && _listener != null)
				handled = _listener.OnMenuItemClick(item);
			if (!handled && MenuItemClick != null)
			{
				var args = new MenuItemClickEventArgs(true, item);
				MenuItemClick(this, args);
				handled = args.Handled;
			}
			Dismiss();
			return handled;
		}

		public void Dismiss()
		{
			if (Device.OpenMenu?.Menu != Menu)
				return;
			Device.OpenMenu = null;
			DismissEvent?.Invoke(this, new DismissEventArgs(this));
		}

		public interface IOnMenuItemClickListener : IJavaObject
		{
			bool OnMenuItemClick(IMenuItem item);
		}

		public class MenuItemClickEventArgs : EventArgs
		{
			public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
			public bool Handled { get; set; }
			public IMenuItem Item { get; }
		}

		public class DismissEventArgs : EventArgs
		{
			public DismissEventArgs(PopupMenu menu) { Menu = menu; }
			public PopupMenu Menu { get; }
		}
	}

	/// <summary>A popup window is shown as a dialog-like window the host prints and taps into.</summary>
	public class PopupWindow : Java.Lang.Object
	{
		private App.Dialog _window;

		public PopupWindow(View contentView, int width, int height, bool focusable)
		{
			Context = contentView?.Context;
			ContentView = contentView;
			Width = width;
			Height = height;
			Focusable = focusable;
		}

		public event EventHandler DismissEvent;

		internal Context Context { get; }
		public View ContentView { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public bool Focusable { get; set; }
		public bool OutsideTouchable { get; set; }
		public float Elevation { get; set; }
		public WindowManagerTypes WindowLayoutType { get; set; }
		public Graphics.Drawables.Drawable Background { get; private set; }
		public bool IsShowing => _window?.IsShowing == true;
		public void SetBackgroundDrawable(Graphics.Drawables.Drawable background) => Background = background;

		/// <summary>
		/// Both show methods ignore the position, gravity and offsets, unlike Android, which places
		/// the popup there.
		/// </summary>
		public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) => Open();
		public void ShowAsDropDown(View anchor, int xoff, int yoff) => Open();
		/// <summary>
		/// Returns the full screen height, while Android subtracts the anchor's position and the
		/// decor.
		/// </summary>
		public int GetMaxAvailableHeight(View anchor) => StandIn.Device.DisplayMetrics.HeightPixels;

		private void Open()
		{
			if (IsShowing)
				return;
			_window = new App.Dialog(Context ?? Device.EnsureApplication());
			if (ContentView.Parent is ViewGroup p)
				p.RemoveView(ContentView);
			_window.SetContentView(ContentView);
			_window.DismissEvent += (s, e) => DismissEvent?.Invoke(this, EventArgs.Empty);
			_window.Show();
		}

		public void Dismiss() => _window?.Dismiss();
	}

	public class SearchView : LinearLayout
	{
		private string _query = "";
		private IOnQueryTextListener _listener;

		public SearchView(Context context) : base(context) { }

		public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
		public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

		public string Query => _query;
		public bool Iconified { get; set; } = true;
		public Views.InputMethods.ImeAction ImeOptions { get; set; }
		public void SetIconifiedByDefault(bool iconified) => Iconified = iconified;
		public void SetImeOptions(Views.InputMethods.ImeAction imeOptions) => ImeOptions = imeOptions;

		public void SetQuery(string query, bool submit)
		{
			_query = query ?? "";
			_listener?.OnQueryTextChange(_query);
			QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(true, _query));
			if (submit)
			{
				_listener?.OnQueryTextSubmit(_query);
				QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(true, _query));
			}
		}

		public interface IOnQueryTextListener : IJavaObject
		{
			bool OnQueryTextChange(string newText);
			bool OnQueryTextSubmit(string query);
		}

		public class QueryTextChangeEventArgs : EventArgs
		{
			public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; }
			public bool Handled { get; set; }
			public string NewText { get; }
		}

		public class QueryTextSubmitEventArgs : EventArgs
		{
			public QueryTextSubmitEventArgs(bool handled, string query) { Handled = handled; Query = query; }
			public bool Handled { get; set; }
			public string Query { get; }
		}
	}

	public class DatePicker : FrameLayout
	{
		private DateTime _date = DateTime.Today;
		private IOnDateChangedListener _listener;

		public DatePicker(Context context) : base(context) { }

		public event EventHandler<DateChangedEventArgs> DateChanged;

		public int Year => _date.Year;
		/// <summary>0-based, like Android.</summary>
		public int Month => _date.Month - 1;
		public int DayOfMonth => _date.Day;
		public DateTime DateTime => _date;

		public void UpdateDate(int year, int month, int dayOfMonth)
		{
			var d = new DateTime(year, month + 1, dayOfMonth);
			if (d == _date)
				return;
			_date = d;
			_listener?.OnDateChanged(this, year, month, dayOfMonth);
			DateChanged?.Invoke(this, new DateChangedEventArgs(year, month, dayOfMonth));
		}

		public interface IOnDateChangedListener : IJavaObject
		{
			void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth);
		}

		public class DateChangedEventArgs : EventArgs
		{
			public DateChangedEventArgs(int year, int monthOfYear, int dayOfMonth) { Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }
			public int Year { get; }
			public int MonthOfYear { get; }
			public int DayOfMonth { get; }
		}
	}

	public class TimePicker : FrameLayout
	{
		private int _hour;
		private int _minute;

		/// <summary>
		/// The time starts at 0:00 here, whereas Android's TimePicker starts at the current time.
		/// </summary>
		public TimePicker(Context context) : base(context) { }
		public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<TimeChangedEventArgs> TimeChanged;

		public int Hour { get => _hour; set => Set(value, _minute); }
		public int Minute { get => _minute; set => Set(_hour, value); }
		public Java.Lang.Integer CurrentHour { get => new Java.Lang.Integer(_hour); set => Hour = value.Value; }
		public Java.Lang.Integer CurrentMinute { get => new Java.Lang.Integer(_minute); set => Minute = value.Value; }
		public bool Is24HourView { get; private set; } = true;
		public void SetIs24HourView(Java.Lang.Boolean is24HourView) => Is24HourView = is24HourView.Value;

		private void Set(int hour, int minute)
		{
			if (hour == _hour && minute == _minute)
				return;
			_hour = hour;
			_minute = minute;
			TimeChanged?.Invoke(this, new TimeChangedEventArgs(hour, minute));
		}

		public class TimeChangedEventArgs : EventArgs
		{
			public TimeChangedEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
			public int HourOfDay { get; }
			public int Minute { get; }
		}
	}

	public class CalendarView : FrameLayout
	{
		private long _date = DateTimeOffset.Now.ToUnixTimeMilliseconds();

		public CalendarView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<DateChangeEventArgs> DateChange;

		public void SetDate(long date, bool animate, bool center) => _date = date;

		/// <summary>The user picks a day (the host's "type" on a calendar).</summary>
		internal void Pick(DateTime day)
		{
			_date = new DateTimeOffset(day).ToUnixTimeMilliseconds();
			DateChange?.Invoke(this, new DateChangeEventArgs(this, day.Year, day.Month - 1, day.Day));
		}

		public class DateChangeEventArgs : EventArgs
		{
			public DateChangeEventArgs(CalendarView view, int year, int month, int dayOfMonth) { View = view; Year = year; Month = month; DayOfMonth = dayOfMonth; }
			public CalendarView View { get; }
			public int Year { get; }
			public int Month { get; }
			public int DayOfMonth { get; }
		}
	}
}
