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
		protected ComponentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public virtual Java.Lang.Object OnRetainCustomNonConfigurationInstance() => null;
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
			private readonly Notification _n = new Notification();
			public Builder(Context context) { }
			public Builder(Context context, string channelId) { _n.ChannelId = channelId; }
			public Builder SetContentTitle(string title) { _n.Title = title; return this; }
			public Builder SetContentText(string text) { _n.Text = text; return this; }
			public Builder SetSmallIcon(int icon) => this;
			public Builder SetAutoCancel(bool autoCancel) => this;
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
		public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;
		public static void FinishAffinity(Activity activity) => activity.FinishAffinity();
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
		public override bool OnCreate() => true;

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
		public static void SetTintMode(Android.Graphics.Drawables.Drawable drawable, PorterDuff.Mode mode) => drawable.SetTintMode(mode);
	}
}

namespace AndroidX.Core.View
{
	public static class ViewCompat
	{
		public const int LayoutDirectionLtr = 0;
		public const int LayoutDirectionRtl = 1;
		public static int GetLayoutDirection(Android.Views.View view) => (int)view.LayoutDirection;
		public static void SetElevation(Android.Views.View view, float elevation) => view.Elevation = elevation;
		public static int GenerateViewId() => Android.Views.View.GenerateViewId();
	}

	public static class MotionEventCompat
	{
		public static int GetActionMasked(MotionEvent e) => (int)e.ActionMasked;
	}

	public static class GravityCompat
	{
		public const int Start = 8388611;
		public const int End = 8388613;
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
		public static void ShowAsDropDown(PopupWindow popup, Android.Views.View anchor, int xoff, int yoff, int gravity) => popup.ShowAsDropDown(anchor, xoff, yoff);
	}

	public class NestedScrollView : FrameLayout
	{
		public NestedScrollView(Context context) : base(context) { }
		public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected NestedScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public bool FillViewport { get; set; }
		public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
		public bool FullScroll(FocusSearchDirection direction) => true;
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
		protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public ActionBar SupportActionBar => _supportActionBar ?? (_supportActionBar = new ActionBar(this, null));

		public override Android.App.ActionBar ActionBar => SupportActionBar;

		internal AndroidX.AppCompat.Widget.Toolbar SupportToolbar { get; private set; }

		public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
		{
			var title = _supportActionBar?.Title;
			SupportToolbar = toolbar;
			_supportActionBar = new ActionBar(this, toolbar);
			if (toolbar != null)
			{
				if (string.IsNullOrEmpty(toolbar.Title))
					toolbar.Title = title ?? Title;
				toolbar.SupportUp = () =>
				{
					if (_supportActionBar.HomeAsUp && !OnSupportNavigateUp())
						SelectOptionsItem(new Android.Views.Menu(this).Add(0, Android.Resource.Id.Home, 0, "Up"));
				};
			}
			InvalidateOptionsMenu();
		}

		public void SupportInvalidateOptionsMenu() => InvalidateOptionsMenu();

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

		public virtual bool OnSupportNavigateUp() => false;

		public AppCompatDelegate Delegate { get; } = new AppCompatDelegate();
	}

	public class AppCompatDelegate : Java.Lang.Object
	{
		public const int ModeNightNo = 1;
	}

	public class AppCompatDialog : Dialog
	{
		public AppCompatDialog(Context context) : base(context) { }
		public AppCompatDialog(Context context, int theme) : base(context, theme) { }
		protected AppCompatDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
	{
		public AppCompatDialogFragment() { }
		protected AppCompatDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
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

		public Button GetButton(int whichButton) => Controller.GetButton(whichButton);
		public ListView ListView => Controller.ListView;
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
			private AlertDialog _dialog;

			public Builder(Context context) : this(context, 0) { }

			public Builder(Context context, int themeResId)
			{
				_p = new AlertController.Params { Context = context };
			}

			public Context Context => _p.Context;

			public Builder SetTitle(string title) { _p.Title = title; return this; }
			public Builder SetTitle(int titleId) => SetTitle(_p.Context.GetString(titleId));
			public Builder SetMessage(string message) { _p.Message = message; return this; }
			public Builder SetMessage(int messageId) => SetMessage(_p.Context.GetString(messageId));
			public Builder SetIcon(int iconId) => this;
			public Builder SetView(View view) { _p.View = view; return this; }
			public Builder SetView(int layoutResId) { _p.ViewLayout = layoutResId; return this; }
			public Builder SetCancelable(bool cancelable) { _p.Cancelable = cancelable; return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonPositive, text, handler);
			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonPositive, _p.Context.GetString(textId), handler);
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNegative, text, handler);
			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNegative, _p.Context.GetString(textId), handler);
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNeutral, text, handler);
			public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNeutral, _p.Context.GetString(textId), handler);
			public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener l) { _p.DismissListener = l; return this; }
			public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener l) { _p.CancelListener = l; return this; }
			public Builder SetOnKeyListener(IDialogInterfaceOnKeyListener l) { _p.KeyListener = l; return this; }

			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				_p.Items(items, Android.Resource.Layout.SimpleListItem1);
				_p.ItemClick = w => handler?.Invoke(_dialog, new DialogClickEventArgs(w));
				return this;
			}

			public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				_p.Items(items, Android.Resource.Layout.SimpleListItemSingleChoice);
				_p.CheckedItem = checkedItem;
				_p.ChoiceMode = ChoiceMode.Single;
				_p.DismissOnItemClick = false;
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

		public Toolbar(Context context) : base(context) { }
		public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (attrs is XmlAttributeSet set && set.Has("title"))
				Title = LayoutBuilder.ResolveString(context, set.Get("title"));
		}
		public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
		protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public event EventHandler<NavigationClickEventArgs> NavigationClick;
		public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

		public string Title { get; set; }
		public Java.Lang.ICharSequence TitleFormatted { get => Title == null ? null : new Java.Lang.String(Title); set => Title = value?.ToString(); }
		public string Subtitle { get; set; }
		public void SetTitle(int resId) => Title = Context.GetString(resId);
		public void SetSubtitle(int resId) => Subtitle = Context.GetString(resId);
		public void SetTitleTextColor(int color) { }
		public void SetTitleTextColor(Color color) { }
		public void SetSubtitleTextColor(int color) { }
		public void SetSubtitleTextColor(Color color) { }
		public Drawable NavigationIcon { get; set; }
		public void SetNavigationIcon(int resId) => NavigationIcon = resId == 0 ? null : ResourceTable.Drawable(resId);
		public string NavigationContentDescription { get; set; }
		public Drawable Logo { get; set; }
		public IMenu Menu => _menu ?? (_menu = new Android.Views.Menu(Context));
		internal Android.Views.Menu OwnMenu => _menu;
		public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);
		public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => _menuListener = listener;
		public void SetNavigationOnClickListener(View.IOnClickListener listener) => _navigationListener = listener;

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
			public LayoutParams(int width, int height, int gravity) : base(width, height) { Gravity = gravity; }
			public LayoutParams(int gravity) : base(WrapContent, MatchParent) { Gravity = gravity; }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public int Gravity { get; set; }
		}
	}

	public class AppCompatButton : Button
	{
		public AppCompatButton(Context context) : base(context) { }
		public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AppCompatButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		protected AppCompatButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public ColorStateList SupportBackgroundTintList { get; set; }
	}

	public class AppCompatTextView : TextView
	{
		public AppCompatTextView(Context context) : base(context) { }
		public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		protected AppCompatTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class AppCompatEditText : EditText
	{
		public AppCompatEditText(Context context) : base(context) { }
		public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		protected AppCompatEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public ColorStateList SupportBackgroundTintList { get; set; }
	}

	public class AppCompatImageView : ImageView
	{
		public AppCompatImageView(Context context) : base(context) { }
		public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AppCompatImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		protected AppCompatImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class AppCompatImageButton : ImageButton
	{
		public AppCompatImageButton(Context context) : base(context) { }
		public AppCompatImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AppCompatImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		protected AppCompatImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class AppCompatRadioButton : RadioButton
	{
		public AppCompatRadioButton(Context context) : base(context) { }
		public AppCompatRadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AppCompatRadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		protected AppCompatRadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class AppCompatCheckBox : CheckBox
	{
		public AppCompatCheckBox(Context context) : base(context) { }
		public AppCompatCheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AppCompatCheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class AppCompatSeekBar : SeekBar
	{
		public AppCompatSeekBar(Context context) : base(context) { }
		public AppCompatSeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AppCompatSeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		protected AppCompatSeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class AppCompatSpinner : Spinner
	{
		public AppCompatSpinner(Context context) : base(context) { }
		public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AppCompatSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class SwitchCompat : CompoundButton
	{
		public SwitchCompat(Context context) : base(context) { }
		public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected SwitchCompat(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class SearchView : Android.Widget.SearchView
	{
		public SearchView(Context context) : base(context) { }
		public SearchView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected SearchView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class PopupMenu : Android.Widget.PopupMenu
	{
		public PopupMenu(Context context, View anchor) : base(context, anchor) { }
		public PopupMenu(Context context, View anchor, GravityFlags gravity) : base(context, anchor, gravity) { }
	}

	/// <summary>Styled attributes read through AppCompat.</summary>
	public class TintTypedArray : Java.Lang.Object
	{
		private readonly TypedArray _a;
		private TintTypedArray(TypedArray a) { _a = a; }
		public static TintTypedArray ObtainStyledAttributes(Context context, IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TintTypedArray(context.ObtainStyledAttributes(set, attrs, defStyleAttr, defStyleRes));
		public int GetResourceId(int index, int defValue) => _a.GetResourceId(index, defValue);
		public int GetInt(int index, int defValue) => _a.GetInt(index, defValue);
		public string GetString(int index) => _a.GetString(index);
		public void Recycle() => _a.Recycle();
	}

	public class LinearLayoutCompat : LinearLayout
	{
		public LinearLayoutCompat(Context context) : base(context) { }
		public LinearLayoutCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected LinearLayoutCompat(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}
}

namespace AndroidX.AppCompat.View
{
	using Android.Views;

	public abstract class ActionMode : Java.Lang.Object
	{
		public abstract void Finish();
		public abstract IMenu Menu { get; }
		public virtual string Title { get; set; }
		public virtual string Subtitle { get; set; }
		public Java.Lang.Object Tag { get; set; }
		public virtual void Invalidate() { }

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

		public override IMenu Menu => _menu;

		internal bool Start()
		{
			if (!_callback.OnCreateActionMode(this, _menu))
				return false;
			_callback.OnPrepareActionMode(this, _menu);
			Device.ActionMode = new ActionModeState(_menu, item => _callback.OnActionItemClicked(this, item), Finish);
			return true;
		}

		public override void Invalidate() => _callback.OnPrepareActionMode(this, _menu);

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
