// Stand-in for Android.App dialogs (Dialog, AlertDialog, ProgressDialog, date/time pickers): shown dialogs are listed by the device for the host to read and answer.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		private Window _window;
		private bool _created;
		private IDialogInterfaceOnDismissListener _dismissListener;
		private IDialogInterfaceOnCancelListener _cancelListener;
		private IDialogInterfaceOnShowListener _showListener;
		private IDialogInterfaceOnKeyListener _keyListener;
		private Message _dismissMessage;
		private Message _cancelMessage;

		public Dialog(Context context) : this(context, 0) { }

		/// <summary>
		/// The theme id is ignored in this stub, while Android builds the dialog with the given
		/// theme.
		/// </summary>
		public Dialog(Context context, int themeResId)
		{
			Context = context;
		}

		public event EventHandler DismissEvent;
		public event EventHandler CancelEvent;
		public event EventHandler ShowEvent;
		public event EventHandler<DialogKeyEventArgs> KeyPress;

		public Context Context { get; }
		public Window Window => _window ?? (_window = new Window(Context));
		public bool IsShowing { get; private set; }
		internal bool Cancelable { get; private set; } = true;
		internal bool CanceledOnTouchOutside { get; private set; } = true;
		public Activity OwnerActivity { get; private set; }
		public string TitleText { get; private set; }

		public void SetOwnerActivity(Activity activity) => OwnerActivity = activity;

		public virtual void SetTitle(string title) => TitleText = title;
		public void SetContentView(View view) => Window.SetContentView(view);
		public void SetCancelable(bool flag) => Cancelable = flag;
		public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;
		public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _dismissListener = listener;
		public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _cancelListener = listener;
		public void SetOnKeyListener(IDialogInterfaceOnKeyListener listener) => _keyListener = listener;
		public void SetDismissMessage(Message msg) => _dismissMessage = msg;

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnStop() { }
		public virtual void OnAttachedToWindow() { }
		public virtual void OnDetachedFromWindow() { }

		internal void EnsureCreated()
		{
			if (_created)
				return;
			_created = true;
			OnCreate(null);
		}

		public virtual void Show()
		{
			// Hidden (its activity stopped) and shown again, it comes back on screen, as on Android.
			if (IsShowing)
			{
				Device.DialogShown(this);
				return;
			}
			EnsureCreated();
			OnStart();
			IsShowing = true;
			if (OwnerActivity == null)
				OwnerActivity = Context?.FindActivity();
			Device.DialogShown(this);
			Window.DecorView.DispatchAttached();
			OnAttachedToWindow();
			_showListener?.OnShow(this);
			ShowEvent?.Invoke(this, EventArgs.Empty);
		}

		public void Hide()
		{
			Device.DialogDismissed(this);
		}

		public virtual void Dismiss()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			Device.DialogDismissed(this);
			Window.DecorView.DispatchDetached();
			OnDetachedFromWindow();
			OnStop();
			_dismissListener?.OnDismiss(this);
			DismissEvent?.Invoke(this, EventArgs.Empty);
			if (_dismissMessage != null)
				Message.Obtain(_dismissMessage).SendToTarget();
			Dismissed?.Invoke();
		}

		/// <summary>Set by a DialogFragment that owns this dialog.</summary>
		internal Action Dismissed;
		internal Action Canceled;

		internal void DismissQuietly()
		{
			IsShowing = false;
			Device.DialogDismissed(this);
		}

		public virtual void Cancel()
		{
			_cancelListener?.OnCancel(this);
			CancelEvent?.Invoke(this, EventArgs.Empty);
			if (_cancelMessage != null)
				Message.Obtain(_cancelMessage).SendToTarget();
			Canceled?.Invoke();
			Dismiss();
		}

		public virtual void OnBackPressed()
		{
			if (Cancelable)
				Cancel();
		}

		internal bool DispatchKey(KeyEvent e)
		{
			if (_keyListener != null && _keyListener.OnKey(this, e.KeyCode, e))
				return true;
			if (KeyPress != null)
			{
				var args = new DialogKeyEventArgs(false, e.KeyCode, e);
				KeyPress(this, args);
				if (args.Handled)
					return true;
			}
			return false;
		}
	}

	public class DialogKeyEventArgs : EventArgs
	{
		public DialogKeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
		public bool Handled { get; set; }
		public Keycode KeyCode { get; }
		public KeyEvent Event { get; }
	}

	/// <summary>The views of an alert dialog: title, message, custom view, item list and three buttons.</summary>
	internal sealed class AlertController
	{
		private readonly Dialog _dialog;
		private readonly Dictionary<int, (string text, Action<int> click)> _buttons = new Dictionary<int, (string, Action<int>)>();
		private TextView _message;
		private FrameLayout _custom;
		private ListView _list;
		private LinearLayout _bar;

		public AlertController(Dialog dialog)
		{
			_dialog = dialog;
		}

		public string Message { get; set; }
		public View View { get; set; }
		public IListAdapter Adapter { get; set; }
		public Action<int> ItemClick { get; set; }
		public bool DismissOnItemClick { get; set; } = true;
		public int CheckedItem { get; set; } = -1;
		public ChoiceMode ChoiceMode { get; set; }
		public bool[] CheckedItems { get; set; }

		public void SetButton(int which, string text, Action<int> click) => _buttons[which] = (text, click);

		public Button GetButton(int which) => _bar?.FindViewById<Button>(ButtonId(which));

		private static int ButtonId(int which) => which == DialogInterface.ButtonPositive ? Android.Resource.Id.Button1 : which == DialogInterface.ButtonNegative ? Android.Resource.Id.Button2 : Android.Resource.Id.Button3;

		public void Install()
		{
			var ctx = _dialog.Context;
			var root = new LinearLayout(ctx) { Orientation = Orientation.Vertical };
			var title = new TextView(ctx) { Id = Android.Resource.Id.Title, Text = _dialog.TitleText ?? "" };
			title.Visibility = string.IsNullOrEmpty(_dialog.TitleText) ? ViewStates.Gone : ViewStates.Visible;
			root.AddView(title);
			_message = new TextView(ctx) { Id = Android.Resource.Id.Message, Text = Message ?? "" };
			_message.Visibility = string.IsNullOrEmpty(Message) ? ViewStates.Gone : ViewStates.Visible;
			root.AddView(_message);
			if (Adapter != null)
			{
				_list = new ListView(ctx) { Id = Android.Resource.Id.List, ChoiceMode = ChoiceMode };
				_list.Adapter = Adapter;
				if (CheckedItem >= 0)
					_list.SetItemChecked(CheckedItem, true);
				if (CheckedItems != null)
					for (var i = 0; i < CheckedItems.Length; i++)
						_list.SetItemChecked(i, CheckedItems[i]);
				_list.ItemClick += (s, e) =>
				{
					ItemClick?.Invoke(e.Position);
					if (DismissOnItemClick)
						_dialog.Dismiss();
				};
				root.AddView(_list);
			}
			_custom = new FrameLayout(ctx);
			if (View != null)
			{
				if (View.Parent is ViewGroup p)
					p.RemoveView(View);
				_custom.AddView(View);
			}
			root.AddView(_custom);
			_bar = new LinearLayout(ctx) { Orientation = Orientation.Horizontal };
			foreach (var which in new[] { DialogInterface.ButtonNeutral, DialogInterface.ButtonNegative, DialogInterface.ButtonPositive })
			{
				var button = new Button(ctx) { Id = ButtonId(which) };
				if (_buttons.TryGetValue(which, out var b))
				{
					button.Text = b.text;
					var w = which;
					button.SetOnClickListener(new ClickListener(() =>
					{
						b.click?.Invoke(w);
						_dialog.Dismiss();
					}));
				}
				else
					button.Visibility = ViewStates.Gone;
				_bar.AddView(button);
			}
			root.AddView(_bar);
			_dialog.Window.SetContentView(root);
		}

		public void UpdateMessage(string message)
		{
			Message = message;
			if (_message != null)
			{
				_message.Text = message ?? "";
				_message.Visibility = string.IsNullOrEmpty(message) ? ViewStates.Gone : ViewStates.Visible;
			}
		}

		public void UpdateTitle(string title)
		{
			var t = _dialog.Window.FindViewById<TextView>(Android.Resource.Id.Title);
			if (t != null)
			{
				t.Text = title ?? "";
				t.Visibility = string.IsNullOrEmpty(title) ? ViewStates.Gone : ViewStates.Visible;
			}
		}

		private sealed class ClickListener : Java.Lang.Object, View.IOnClickListener
		{
			private readonly Action _action;
			public ClickListener(Action action) { _action = action; }
			public void OnClick(View v) => _action();
		}

		/// <summary>What both AlertDialog builders collect.</summary>
		internal sealed class Params
		{
			public Context Context;
			public string Title;
			public string Message;
			public View View;
			public int ViewLayout;
			public bool Cancelable = true;
			public readonly Dictionary<int, (string text, Action<int> click)> Buttons = new Dictionary<int, (string, Action<int>)>();
			public IListAdapter Adapter;
			public Action<int> ItemClick;
			public bool DismissOnItemClick = true;
			public int CheckedItem = -1;
			public bool[] CheckedItems;
			public ChoiceMode ChoiceMode;
			public IDialogInterfaceOnDismissListener DismissListener;
			public IDialogInterfaceOnCancelListener CancelListener;
			public IDialogInterfaceOnKeyListener KeyListener;

			public void Items(string[] items, int layout) => Adapter = new ArrayAdapter(Context, layout, items.Cast<object>().ToList());

			public void ApplyTo(Dialog dialog, AlertController c)
			{
				if (Title != null)
					dialog.SetTitle(Title);
				c.Message = Message;
				c.View = View ?? (ViewLayout != 0 ? LayoutInflater.From(Context).Inflate(ViewLayout, null) : null);
				foreach (var b in Buttons)
					c.SetButton(b.Key, b.Value.text, b.Value.click);
				c.Adapter = Adapter;
				c.ItemClick = ItemClick;
				c.DismissOnItemClick = DismissOnItemClick;
				c.CheckedItem = CheckedItem;
				c.CheckedItems = CheckedItems;
				c.ChoiceMode = ChoiceMode;
				dialog.SetCancelable(Cancelable);
				if (DismissListener != null)
					dialog.SetOnDismissListener(DismissListener);
				if (CancelListener != null)
					dialog.SetOnCancelListener(CancelListener);
				if (KeyListener != null)
					dialog.SetOnKeyListener(KeyListener);
			}
		}
	}

	public class AlertDialog : Dialog
	{
		internal readonly AlertController Controller;

		protected AlertDialog(Context context) : this(context, 0) { }

		protected AlertDialog(Context context, int themeResId) : base(context, themeResId)
		{
			Controller = new AlertController(this);
		}

		internal static AlertDialog Make(Context context) => new AlertDialog(context);

		public Button GetButton(int whichButton) => Controller.GetButton(whichButton);
		public void SetMessage(string message) => Controller.UpdateMessage(message);
		public override void SetTitle(string title)
		{
			base.SetTitle(title);
			Controller.UpdateTitle(title);
		}
		public void SetView(View view) => Controller.View = view;
		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => Controller.SetButton(whichButton, text, w => handler?.Invoke(this, new DialogClickEventArgs(w)));

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			Controller.Install();
		}

		public class Builder : Java.Lang.Object
		{
			private readonly AlertController.Params _p;

			public Builder(Context context) : this(context, 0) { }

			/// <summary>
			/// The theme id is ignored here, while Android's builder applies it to the dialog it
			/// creates.
			/// </summary>
			public Builder(Context context, int themeResId)
			{
				_p = new AlertController.Params { Context = context };
			}

			public Builder SetTitle(string title) { _p.Title = title; return this; }
			public Builder SetMessage(string message) { _p.Message = message; return this; }
			public Builder SetView(View view) { _p.View = view; return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonPositive, text, handler);
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNegative, text, handler);

			private Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				_p.Buttons[which] = (text, w => handler?.Invoke(_dialog, new DialogClickEventArgs(w)));
				return this;
			}

			private AlertDialog _dialog;

			public virtual AlertDialog Create()
			{
				_dialog = Make(_p.Context);
				_p.ApplyTo(_dialog, _dialog.Controller);
				return _dialog;
			}

			public AlertDialog Show()
			{
				var d = Create();
				d.Show();
				return d;
			}
		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) { }

		/// <summary>
		/// Indeterminate is only stored in this stub, and no progress indicator is shown, while
		/// Android's ProgressDialog shows a spinning or horizontal progress bar depending on it.
		/// </summary>
		public bool Indeterminate { get; set; }

		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate) => Show(context, title, message, indeterminate, false);

		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
		{
			var d = new ProgressDialog(context) { Indeterminate = indeterminate };
			d.SetTitle(title);
			d.SetMessage(message);
			d.SetCancelable(cancelable);
			d.Show();
			return d;
		}
	}

	public class DatePickerDialog : AlertDialog
	{
		private readonly IOnDateSetListener _listener;
		private readonly EventHandler<DateSetEventArgs> _handler;

		public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
		{
			_listener = listener;
			DatePicker = new DatePicker(context);
			DatePicker.UpdateDate(year, month, dayOfMonth);
			Init();
		}

		private void Init()
		{
			SetView(DatePicker);
			SetButton(DialogInterface.ButtonPositive, Android.Resource.String.Text("Ok"), (s, e) =>
			{
				_listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth);
				_handler?.Invoke(this, new DateSetEventArgs(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));
			});
			SetButton(DialogInterface.ButtonNegative, Android.Resource.String.Text("Cancel"), (s, e) => Cancel());
		}

		public DatePicker DatePicker { get; }

		public interface IOnDateSetListener : IJavaObject
		{
			void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
		}

		public class DateSetEventArgs : EventArgs
		{
			public DateSetEventArgs(DatePicker view, int year, int monthOfYear, int dayOfMonth) { View = view; Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }
			public DatePicker View { get; }
			public int Year { get; }
			public int MonthOfYear { get; }
			public int DayOfMonth { get; }
		}
	}

	public class TimePickerDialog : AlertDialog
	{
		private readonly IOnTimeSetListener _listener;
		private readonly EventHandler<TimeSetEventArgs> _handler;
		private readonly TimePicker _picker;

		/// <summary>
		/// This stub ignores is24HourView, while Android uses it to choose between a 24-hour clock
		/// and an AM/PM clock.
		/// </summary>
		public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
		{
			_listener = listener;
			_picker = new TimePicker(context) { Hour = hourOfDay, Minute = minute };
			Init();
		}

		private void Init()
		{
			SetView(_picker);
			SetButton(DialogInterface.ButtonPositive, Android.Resource.String.Text("Ok"), (s, e) =>
			{
				_listener?.OnTimeSet(_picker, _picker.Hour, _picker.Minute);
				_handler?.Invoke(this, new TimeSetEventArgs(_picker, _picker.Hour, _picker.Minute));
			});
			SetButton(DialogInterface.ButtonNegative, Android.Resource.String.Text("Cancel"), (s, e) => Cancel());
		}

		public interface IOnTimeSetListener : IJavaObject
		{
			void OnTimeSet(TimePicker view, int hourOfDay, int minute);
		}

		public class TimeSetEventArgs : EventArgs
		{
			public TimeSetEventArgs(TimePicker view, int hourOfDay, int minute) { View = view; HourOfDay = hourOfDay; Minute = minute; }
			public TimePicker View { get; }
			public int HourOfDay { get; }
			public int Minute { get; }
		}
	}
}
