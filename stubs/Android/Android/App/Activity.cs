// Stand-in for Android.App.Activity: its lifecycle, window, options menu and results are driven by the stand-in device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Views;

namespace Android.App
{
	public class Activity : ContextThemeWrapper, View.IOnCreateContextMenuListener
	{
		private Window _window;
		private string _title;
		private bool _menuInvalid = true;
		private Menu _optionsMenu;
		private ActionBar _actionBar;
		private FragmentManager _fragmentManager;

		public Activity() : base(null, 0) { }

		internal Activity ResultTo { get; private set; }
		internal AndroidX.Fragment.App.Fragment ResultToFragment { get; private set; }
		internal int RequestCode { get; private set; } = -1;
		internal Result ResultCode { get; private set; } = Result.Canceled;
		internal Intent ResultData { get; private set; }
		internal bool NoHistory => GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true || (Intent?.Flags & ActivityFlags.NoHistory) != 0;
		internal bool Resumed { get; private set; }
		internal bool Started { get; private set; }
		internal bool HasWindow => _window != null;

		internal void Setup(Application app, Intent intent, Activity resultTo, int requestCode, AndroidX.Fragment.App.Fragment fragment)
		{
			Attach(app);
			Intent = intent;
			ResultTo = resultTo;
			RequestCode = requestCode;
			ResultToFragment = fragment;
		}

		public virtual Intent Intent { get; set; }

		public Application Application => Device.EnsureApplication();

		public override Context ApplicationContext => Device.EnsureApplication();

		public Window Window => _window ?? (_window = new Window(this));

		public FragmentManager FragmentManager => _fragmentManager ?? (_fragmentManager = new FragmentManager(this));

		/// <summary>The fragment managers this activity hosts; they follow its lifecycle.</summary>
		internal virtual IEnumerable<AndroidX.Fragment.App.FragmentManager> FragmentManagers()
		{
			// Made with the activity, so fragments added later find it in the activity's state.
			yield return FragmentManager;
		}

		private void DispatchFragments(int state)
		{
			foreach (var m in FragmentManagers().ToArray())
				m.DispatchState(state);
		}

		public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);

		public virtual MenuInflater MenuInflater => new MenuInflater(this);


		public virtual ActionBar ActionBar => _actionBar ?? (_actionBar = new ActionBar(this));

		public bool IsFinishing { get; private set; }

		public bool IsDestroyed { get; private set; }


		// An activity started with ClearTask roots a new task, even while the old one is still being torn down.
		public bool IsTaskRoot => Device.Activities.FirstOrDefault() == this
			|| Device.Activities.LastOrDefault(a => (a.Intent?.Flags & ActivityFlags.ClearTask) != 0) == this;

		public View CurrentFocus => Device.FocusedView != null && Device.FocusedView.RootView == _window?.DecorView ? Device.FocusedView : null;

		public string Title
		{
			get => _title ?? GetType().GetCustomAttribute<ActivityAttribute>()?.Label ?? StandIn.ResourceTable.ApplicationLabel ?? GetType().Name;
			set
			{
				_title = value;
				ShowTitle(value);
				OnTitleChanged(value == null ? null : new Java.Lang.String(value), Graphics.Color.Black);
			}
		}

		/// <summary>The action bar shows the activity's title.</summary>
		internal virtual void ShowTitle(string title) { }

		protected virtual void OnTitleChanged(Java.Lang.ICharSequence title, Graphics.Color color) { }

		public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);

		public virtual void SetContentView(View view) => Window.SetContentView(view);

		public T FindViewById<T>(int id) where T : View => Window.FindViewById(id) as T;

		public View FindViewById(int id) => Window.FindViewById(id);

		public override void StartActivity(Intent intent) => Device.StartActivity(this, intent, -1);

		public virtual void StartActivityForResult(Intent intent, int requestCode) => Device.StartActivity(this, intent, requestCode);

		public void SetResult(Result resultCode)
		{
			ResultCode = resultCode;
			ResultData = null;
		}

		public void SetResult(Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		public virtual void Finish()
		{
			if (IsFinishing)
				return;
			IsFinishing = true;
			Device.Finish(this);
		}

		internal void MarkFinishing() => IsFinishing = true;

		/// <summary>
		/// Finishes every activity the device holds. Android finishes only this one and those below
		/// it in the current task that share its affinity.
		/// </summary>
		public void FinishAffinity()
		{
			foreach (var a in Device.Activities.ToArray())
				a.Finish();
		}




		public void RunOnUiThread(Action action)
		{
			if (Device.Loop.IsUiThread)
				action();
			else
				Device.Loop.Post(action, TimeSpan.Zero);
		}

		public virtual void OnBackPressed()
		{
			foreach (var m in FragmentManagers().ToArray())
				if (m.DispatchBack())
					return;
			Finish();
		}

		public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

		public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

		public virtual bool OnMenuItemSelected(int featureId, IMenuItem item)
		{
			if (OnOptionsItemSelected(item))
				return true;
			foreach (var f in FragmentManagers().SelectMany(m => m.MenuFragments()).ToArray())
				if (f.OnOptionsItemSelected(item))
					return true;
			return false;
		}

		public virtual void InvalidateOptionsMenu() => _menuInvalid = true;

		/// <summary>The options menu the host shows (null until built after resume).</summary>
		public IMenu OptionsMenu
		{
			get
			{
				EnsureOptionsMenu();
				return _optionsMenu;
			}
		}

		internal bool EnsureOptionsMenu()
		{
			if (!_menuInvalid)
				return false;
			_menuInvalid = false;
			var menu = new Menu(this);
			if (CreateOptionsMenu(menu))
				PrepareOptionsMenu(menu);
			_optionsMenu = menu;
			return true;
		}

		private bool CreateOptionsMenu(IMenu menu)
		{
			var show = OnCreateOptionsMenu(menu);
			foreach (var f in FragmentManagers().SelectMany(m => m.MenuFragments()).ToArray())
				f.OnCreateOptionsMenu(menu, MenuInflater);
			return show;
		}

		private bool PrepareOptionsMenu(IMenu menu)
		{
			var show = OnPrepareOptionsMenu(menu);
			foreach (var f in FragmentManagers().SelectMany(m => m.MenuFragments()).ToArray())
				f.OnPrepareOptionsMenu(menu);
			return show;
		}

		/// <summary>Picks an options menu item the way the action bar does.</summary>
		internal bool SelectOptionsItem(IMenuItem item)
		{
			if (item is MenuItem m && m.RunClickListener())
				return true;
			return OnMenuItemSelected(0, item);
		}

		public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }

		public virtual bool OnContextItemSelected(IMenuItem item) => false;

		/// <summary>A context menu pick: the activity first, then its fragments.</summary>
		internal bool DispatchContextItemSelected(IMenuItem item)
		{
			if (OnContextItemSelected(item))
				return true;
			foreach (var f in FragmentManagers().SelectMany(m => m.Fragments).ToArray())
				if (f.OnContextItemSelected(item))
					return true;
			return false;
		}

		public virtual void OpenContextMenu(View view)
		{
			var menu = new ContextMenu(this);
			OnCreateContextMenu(menu, view, null);
			if (menu.Size() > 0)
				Device.OpenMenu = new PopupMenuState(menu, DispatchContextItemSelected, null);
		}

		/// <summary>
		/// Every requested permission is reported as granted on a later loop turn, without a
		/// prompt. Android shows a dialog and can report denials.
		/// </summary>
		public void RequestPermissions(string[] permissions, int requestCode)
		{
			Device.Loop.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Permission.Granted).ToArray()), TimeSpan.Zero);
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

		public virtual void OnConfigurationChanged(Configuration newConfig) { }

		/// <summary>
		/// Always returns true and requests nothing. Android returns false for a feature it does
		/// not support.
		/// </summary>
		public bool RequestWindowFeature(WindowFeatures featureId) => true;

		public virtual void OnAttachedToWindow() { }

		public virtual void OnDetachedFromWindow() { }

		public virtual void OnWindowFocusChanged(bool hasFocus) { }

		public virtual void OnContentChanged() { }

		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Back)
			{
				OnBackPressed();
				return true;
			}
			return false;
		}

		public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;

		public virtual bool DispatchKeyEvent(KeyEvent e)
		{
			var focus = CurrentFocus;
			if (focus != null && focus.DispatchKeyEvent(e))
				return true;
			return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
		}

		// ---- lifecycle ----

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
			Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
		}

		protected virtual void OnPostCreate(Bundle savedInstanceState) { }

		protected virtual void OnStart()
		{
			Application.Dispatch(c => c.OnActivityStarted(this));
		}

		protected virtual void OnRestart() { }

		protected virtual void OnResume()
		{
			Application.Dispatch(c => c.OnActivityResumed(this));
		}

		protected virtual void OnPostResume() { }

		protected virtual void OnPause()
		{
			Application.Dispatch(c => c.OnActivityPaused(this));
		}

		protected virtual void OnStop()
		{
			Application.Dispatch(c => c.OnActivityStopped(this));
		}

		protected virtual void OnDestroy()
		{
			Application.Dispatch(c => c.OnActivityDestroyed(this));
		}

		protected virtual void OnSaveInstanceState(Bundle outState)
		{
			Application.Dispatch(c => c.OnActivitySaveInstanceState(this, outState));
		}

		protected virtual void OnNewIntent(Intent intent) { }

		protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }


		internal void DeliverResult(int requestCode, Result resultCode, Intent data, AndroidX.Fragment.App.Fragment fragment)
		{
			if (fragment != null)
				fragment.OnActivityResult(requestCode, resultCode, data);
			else
				OnActivityResult(requestCode, resultCode, data);
		}

		internal void PerformCreate(Bundle state)
		{
			OnCreate(state);
			DispatchFragments(AndroidX.Fragment.App.Fragment.Created);
		}

		internal void PerformPostCreate() => OnPostCreate(null);

		internal void PerformNewIntent(Intent intent)
		{
			OnNewIntent(intent);
		}

		internal void PerformStart()
		{
			DispatchFragments(AndroidX.Fragment.App.Fragment.ViewCreated);
			OnStart();
			Started = true;
			DispatchFragments(AndroidX.Fragment.App.Fragment.Started);
		}

		internal void PerformRestart()
		{
			OnRestart();
			PerformStart();
		}

		internal void PerformResume()
		{
			OnResume();
			Resumed = true;
			DispatchFragments(AndroidX.Fragment.App.Fragment.ResumedState);
			OnPostResume();
			if (!Window.DecorView.IsAttachedToWindow)
			{
				Window.DecorView.DispatchAttached();
				OnAttachedToWindow();
			}
			OnWindowFocusChanged(true);
		}

		internal void PerformPause()
		{
			if (!Resumed)
				return;
			DispatchFragments(AndroidX.Fragment.App.Fragment.Started);
			Resumed = false;
			OnPause();
			OnWindowFocusChanged(false);
		}

		internal void PerformStop()
		{
			if (!Started)
				return;
			DispatchFragments(AndroidX.Fragment.App.Fragment.ViewCreated);
			Started = false;
			// This stub does not keep the bundle filled here. Android hands the saved bundle back
			// to OnCreate when the activity is recreated.
			OnSaveInstanceState(new Bundle());
			OnStop();
		}

		internal virtual void PerformDestroy()
		{
			if (IsDestroyed)
				return;
			// Any destroy marks the activity as finishing here. On Android, IsFinishing stays
			// false when the system destroys the activity without Finish being called, as on a
			// configuration change.
			IsFinishing = true;
			DispatchFragments(AndroidX.Fragment.App.Fragment.Initializing);
			OnDestroy();
			IsDestroyed = true;
			if (_window != null && _window.DecorView.IsAttachedToWindow)
			{
				_window.DecorView.DispatchDetached();
				OnDetachedFromWindow();
			}
		}
	}
}
