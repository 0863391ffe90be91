// Stand-in for AndroidX.AppCompat (activity with support action bar, toolbar, alert dialog, AppCompat widgets) and AndroidX.Core helpers.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Core.App
{
	public class ComponentActivity : Activity
	{
		public ComponentActivity() { }
		public virtual Java.Lang.Object OnRetainCustomNonConfigurationInstance() => null;
		/// <summary>
		/// Always null, unlike Android, which hands back the object that
		/// OnRetainCustomNonConfigurationInstance returned before a configuration change.
		/// </summary>
		public Java.Lang.Object LastCustomNonConfigurationInstance => null;
	}

	public static class NotificationManagerCompat
	{
		public static NotificationManager From(Context context) => NotificationManager.Instance;
	}

	public static class NotificationCompat
	{

		public class Builder : Java.Lang.Object
		{
			/// <summary>
			/// Every Build call returns this same notification, so a setter called after Build
			/// changes a notification already built. Android builds a new notification each time.
			/// </summary>
			private readonly Notification _n = new Notification();
			public Builder(Context context, string channelId) { _n.ChannelId = channelId; }
			public Builder SetContentTitle(string title) { _n.Title = title; return this; }
			public Builder SetContentText(string text) { _n.Text = text; return this; }
			/// <summary>
			/// The icon, defaults and priority setters ignore their arguments.
			/// </summary>
			public Builder SetSmallIcon(int icon) => this;
			public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
			public Builder SetDefaults(int defaults) => this;
			public Builder SetPriority(int priority) => this;
			public Builder SetChannelId(string channelId) { _n.ChannelId = channelId; return this; }
			public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
			public Notification Build() => _n;
		}
	}

	public static class ActivityCompat
	{
		public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
	}
}

namespace AndroidX.Core.Content
{
	public static class ContextCompat
	{
		public static int GetColor(Context context, int id) => context.GetColor(id).ToArgb();
		public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
		public static ColorStateList GetColorStateList(Context context, int id) => context.GetColorStateList(id);
		public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
	}

	/// <summary>Hands out content: uris for files; the stand-in's content resolver opens them again as those files.</summary>
	public class FileProvider : ContentProvider
	{
		/// <summary>
		/// Any file is accepted here, while Android's FileProvider throws IllegalArgumentException
		/// for a file outside its configured paths.
		/// </summary>
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
		{
			var uri = Android.Net.Uri.Parse("content://" + authority + "/files/" + Uri.EscapeDataString(file.Name) + "?" + Math.Abs(file.AbsolutePath.GetHashCode()));
			Android.Net.Uri.ContentPaths[uri.ToString()] = file.AbsolutePath;
			return uri;
		}
	}
}

namespace AndroidX.Core.Graphics.Drawable
{
	public static class DrawableCompat
	{
		public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
		public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.SetTint(tint);
		public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, ColorStateList tint) => drawable.SetTintList(tint);
	}
}

namespace AndroidX.Core.View
{
	public static class ViewCompat
	{
		public const int LayoutDirectionRtl = 1;
		public static int GetLayoutDirection(Android.Views.View view) => (int)view.LayoutDirection;
	}

	public static class MotionEventCompat
	{
		public static int GetActionMasked(MotionEvent e) => (int)e.ActionMasked;
	}

	public interface INestedScrollingChild : IJavaObject
	{
		bool NestedScrollingEnabled { get; set; }
		bool HasNestedScrollingParent { get; }
		bool StartNestedScroll(int axes);
		void StopNestedScroll();
		bool DispatchNestedScroll(int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed, int[] offsetInWindow);
		bool DispatchNestedPreScroll(int dx, int dy, int[] consumed, int[] offsetInWindow);
		bool DispatchNestedFling(float velocityX, float velocityY, bool consumed);
		bool DispatchNestedPreFling(float velocityX, float velocityY);
	}

	/// <summary>Nested scrolling between a child and its parents; the stand-in scrolls nothing, so it only keeps the enabled flag.</summary>
	public class NestedScrollingChildHelper : Java.Lang.Object
	{
		public NestedScrollingChildHelper(Android.Views.View view) { }
		public bool NestedScrollingEnabled { get; set; }
		public bool StartNestedScroll(int axes) => false;
		public void StopNestedScroll() { }
		public bool HasNestedScrollingParent => false;
		public bool DispatchNestedScroll(int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed, int[] offsetInWindow) => false;
		public bool DispatchNestedPreScroll(int dx, int dy, int[] consumed, int[] offsetInWindow) => false;
		public bool DispatchNestedFling(float velocityX, float velocityY, bool consumed) => false;
		public bool DispatchNestedPreFling(float velocityX, float velocityY) => false;
	}
}

namespace AndroidX.Core.Widget
{
	public static class PopupWindowCompat
	{
		/// <summary>
		/// The gravity argument is dropped, unlike AndroidX, which aligns the drop-down with it.
		/// </summary>
		public static void ShowAsDropDown(PopupWindow popup, Android.Views.View anchor, int xoff, int yoff, int gravity) => popup.ShowAsDropDown(anchor, xoff, yoff);
	}
}

namespace AndroidX.AppCompat.App
{
	using View = global::Android.Views.View;

	/// <summary>The support action bar: over a toolbar when the activity set one, else the activity's own bar state.</summary>
	public class ActionBar : Android.App.ActionBar
	{
		private readonly AndroidX.AppCompat.Widget.Toolbar _toolbar;

		internal ActionBar(Activity activity, AndroidX.AppCompat.Widget.Toolbar toolbar) : base(activity) { _toolbar = toolbar; }

		public override string Title
		{
			get => _toolbar != null ? _toolbar.Title : base.Title;
			set
			{
				base.Title = value;
				if (_toolbar != null)
					_toolbar.Title = value;
			}
		}

		public override string Subtitle
		{
			get => _toolbar != null ? _toolbar.Subtitle : base.Subtitle;
			set
			{
				base.Subtitle = value;
				if (_toolbar != null)
					_toolbar.Subtitle = value;
			}
		}
	}

	public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
	{
		private ActionBar _supportActionBar;

		public AppCompatActivity() { }

		public ActionBar SupportActionBar => _supportActionBar ?? (_supportActionBar = new ActionBar(this, null));

		public override Android.App.ActionBar ActionBar => SupportActionBar;

		internal AndroidX.AppCompat.Widget.Toolbar SupportToolbar { get; private set; }

		internal override void ShowTitle(string title)
		{
			if (SupportToolbar != null)
				SupportToolbar.Title = title;
		}

		public AndroidX.AppCompat.View.ActionMode StartSupportActionMode(AndroidX.AppCompat.View.ActionMode.ICallback callback)
		{
			var mode = new AndroidX.AppCompat.View.SupportActionMode(this, callback);
			return mode.Start() ? mode : null;
		}
	}

	public class AppCompatDialog : Dialog
	{
		public AppCompatDialog(Context context, int theme) : base(context, theme) { }
	}

	public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
	{
		public AppCompatDialogFragment() { }
		public override Dialog OnCreateDialog(Bundle savedInstanceState) => new AppCompatDialog(RequireContext(), Theme);
	}

	public class AlertDialog : AppCompatDialog
	{
		internal readonly AlertController Controller;

		protected AlertDialog(Context context) : this(context, 0) { }

		protected AlertDialog(Context context, int themeResId) : base(context, themeResId)
		{
			Controller = new AlertController(this);
		}

		internal static AlertDialog Make(Context context) => new AlertDialog(context);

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
			private AlertDialog _dialog;

			public Builder(Context context) : this(context, 0) { }

			/// <summary>
			/// The theme id is ignored here, unlike AndroidX, which styles the dialog with it.
			/// </summary>
			public Builder(Context context, int themeResId)
			{
				_p = new AlertController.Params { Context = context };
			}

			public Builder SetTitle(string title) { _p.Title = title; return this; }
			public Builder SetMessage(string message) { _p.Message = message; return this; }
			public Builder SetView(View view) { _p.View = view; return this; }
			public Builder SetCancelable(bool cancelable) { _p.Cancelable = cancelable; return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonPositive, text, handler);
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNegative, text, handler);
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNeutral, text, handler);

			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				_p.Items(items, Android.Resource.Layout.SimpleListItem1);
				_p.ItemClick = w => handler?.Invoke(_dialog, new DialogClickEventArgs(w));
				return this;
			}

			private Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				_p.Buttons[which] = (text, w => handler?.Invoke(_dialog, new DialogClickEventArgs(w)));
				return this;
			}

			internal virtual AlertDialog MakeDialog(Context context) => Make(context);

			public virtual AlertDialog Create()
			{
				_dialog = MakeDialog(_p.Context);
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
}

namespace AndroidX.AppCompat.Widget
{
	using View = global::Android.Views.View;

	/// <summary>A toolbar: title, subtitle, navigation button and its own menu (the host lists it with the menus).</summary>
	public class Toolbar : ViewGroup
	{
		private IOnMenuItemClickListener _menuListener;
		private View.IOnClickListener _navigationListener;
		private Android.Views.Menu _menu;

		/// <summary>
		/// Only the title attribute is read here. AndroidX's Toolbar also reads the subtitle, the
		/// navigation icon and its other attributes.
		/// </summary>
		public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (attrs is XmlAttributeSet set && set.Has("title"))
				Title = LayoutBuilder.ResolveString(context, set.Get("title"));
		}

		public event EventHandler<NavigationClickEventArgs> NavigationClick;
		public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

		public string Title { get; set; }
		public string Subtitle { get; set; }
		/// <summary>
		/// Text colors are ignored here, unlike AndroidX, which applies them to the title and
		/// subtitle.
		/// </summary>
		public void SetTitleTextColor(int color) { }
		public void SetSubtitleTextColor(int color) { }
		public Drawable NavigationIcon { get; set; }
		public string NavigationContentDescription { get; set; }
		public IMenu Menu => _menu ?? (_menu = new Android.Views.Menu(Context));
		internal Android.Views.Menu OwnMenu => _menu;
		public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => _menuListener = listener;

		internal bool HasNavigation => NavigationIcon != null || _navigationListener != null || NavigationClick != null;

		/// <summary>Set when the toolbar is the activity's action bar: its up button.</summary>
		internal Action SupportUp { get; set; }

		/// <summary>The navigation button (the host's "menu up").</summary>
		internal void PerformNavigationClick()
		{
			if (!HasNavigation)
			{
				SupportUp?.Invoke();
				return;
			}
			_navigationListener?.OnClick(this);
			NavigationClick?.Invoke(this, new NavigationClickEventArgs(this));
		}

		/// <summary>One of the toolbar's own menu items was picked.</summary>
		internal bool PickItem(IMenuItem item)
		{
			if (item is Android.Views.MenuItem m && m.RunClickListener())
				return true;
			if (_menuListener != null && _menuListener.OnMenuItemClick(item))
				return true;
			if (MenuItemClick != null)
			{
				var args = new MenuItemClickEventArgs(true, item);
				MenuItemClick(this, args);
				return args.Handled;
			}
			return false;
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

		public interface IOnMenuItemClickListener : IJavaObject
		{
			bool OnMenuItemClick(IMenuItem item);
		}

		public class NavigationClickEventArgs : EventArgs
		{
			public NavigationClickEventArgs(View view) { View = view; }
			public View View { get; }
		}

		public class MenuItemClickEventArgs : EventArgs
		{
			public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
			public bool Handled { get; set; }
			public IMenuItem Item { get; }
		}

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
		}
	}

	public class AppCompatButton : Button
	{
		public AppCompatButton(Context context) : base(context) { }
		public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AppCompatButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
	}

	public class AppCompatTextView : TextView
	{
		public AppCompatTextView(Context context) : base(context) { }
		public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
	}

	public class AppCompatEditText : EditText
	{
		public AppCompatEditText(Context context) : base(context) { }
		public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
	}

	public class AppCompatImageView : ImageView
	{
		public AppCompatImageView(Context context) : base(context) { }
		public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class AppCompatImageButton : ImageButton
	{
		public AppCompatImageButton(Context context) : base(context) { }
		public AppCompatImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AppCompatImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
	}

	public class AppCompatRadioButton : RadioButton
	{
		public AppCompatRadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
	}

	public class AppCompatCheckBox : CheckBox
	{
		public AppCompatCheckBox(Context context) : base(context) { }
	}

	public class AppCompatSeekBar : SeekBar
	{
		public AppCompatSeekBar(Context context) : base(context) { }
		public AppCompatSeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AppCompatSeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
	}

	public class AppCompatSpinner : Spinner
	{
		public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class SwitchCompat : CompoundButton
	{
		public SwitchCompat(Context context) : base(context) { }
	}

	public class SearchView : Android.Widget.SearchView
	{
		public SearchView(Context context) : base(context) { }
	}
}

namespace AndroidX.AppCompat.View
{
	using Android.Views;

	public abstract class ActionMode : Java.Lang.Object
	{
		public abstract void Finish();

		public interface ICallback : IJavaObject
		{
			bool OnCreateActionMode(ActionMode mode, IMenu menu);
			bool OnPrepareActionMode(ActionMode mode, IMenu menu);
			bool OnActionItemClicked(ActionMode mode, IMenuItem item);
			void OnDestroyActionMode(ActionMode mode);
		}
	}

	/// <summary>An action mode started by the activity; its menu is listed by the host until it finishes.</summary>
	internal sealed class SupportActionMode : ActionMode
	{
		private readonly ICallback _callback;
		private readonly Android.Views.Menu _menu;
		private bool _finished;

		public SupportActionMode(Context context, ICallback callback)
		{
			_callback = callback;
			_menu = new Android.Views.Menu(context);
		}

		internal bool Start()
		{
			if (!_callback.OnCreateActionMode(this, _menu))
				return false;
			_callback.OnPrepareActionMode(this, _menu);
			Device.ActionMode = new ActionModeState(_menu, item => _callback.OnActionItemClicked(this, item), Finish);
			return true;
		}

		public override void Finish()
		{
			if (_finished)
				return;
			_finished = true;
			if (Device.ActionMode?.Menu == _menu)
				Device.ActionMode = null;
			_callback.OnDestroyActionMode(this);
		}
	}
}
