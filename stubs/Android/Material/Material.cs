// Stand-in for Google.Android.Material (tabs, app bar, navigation view, floating action button, snackbar): tab selection and snackbar actions are driven by the host.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;

namespace Google.Android.Material.Tabs
{
	/// <summary>A row of tabs; with a ViewPager its tabs are the adapter's page titles and selection follows the pager.</summary>
	public class TabLayout : HorizontalScrollView
	{
		private readonly List<Tab> _tabs = new List<Tab>();
		private readonly List<IOnTabSelectedListener> _listeners = new List<IOnTabSelectedListener>();
		private ViewPager _pager;
		private Tab _selected;

		public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<TabSelectedEventArgs> TabSelected;
		public event EventHandler<TabUnselectedEventArgs> TabUnselected;
		public event EventHandler<TabReselectedEventArgs> TabReselected;


		public int TabCount => _tabs.Count;
		public int SelectedTabPosition => _selected?.Position ?? -1;
		public ColorStateList TabTextColors { get; set; }
		internal IReadOnlyList<Tab> Tabs => _tabs;

		public Tab NewTab() => new Tab(this);
		public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;
		public void AddTab(Tab tab, bool setSelected) => AddTab(tab, _tabs.Count, setSelected);

		public void AddTab(Tab tab, int position, bool setSelected)
		{
			_tabs.Insert(position, tab);
			if (setSelected)
				tab.Select();
		}


		public void RemoveAllTabs()
		{
			_tabs.Clear();
			_selected = null;
		}

		public void AddOnTabSelectedListener(IOnTabSelectedListener listener) => _listeners.Add(listener);

		internal void SelectTab(Tab tab)
		{
			if (_selected == tab)
			{
				if (tab != null)
				{
					foreach (var l in _listeners.ToArray())
						l.OnTabReselected(tab);
					TabReselected?.Invoke(this, new TabReselectedEventArgs(tab));
				}
				return;
			}
			var old = _selected;
			_selected = tab;
			if (old != null)
			{
				foreach (var l in _listeners.ToArray())
					l.OnTabUnselected(old);
				TabUnselected?.Invoke(this, new TabUnselectedEventArgs(old));
			}
			if (tab != null)
			{
				foreach (var l in _listeners.ToArray())
					l.OnTabSelected(tab);
				TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
				if (_pager != null && _pager.CurrentItem != tab.Position)
					_pager.SetCurrentItem(tab.Position, true);
			}
		}

		public void SetupWithViewPager(ViewPager viewPager) => SetupWithViewPager(viewPager, true);

		public void SetupWithViewPager(ViewPager viewPager, bool autoRefresh)
		{
			if (_pager != null)
				_pager.PageSelected -= PagerPageSelected;
			_pager = viewPager;
			if (viewPager == null)
				return;
			viewPager.PageSelected += PagerPageSelected;
			if (autoRefresh)
				viewPager.DataSetChanged = () => FillFromPager();
			FillFromPager();
		}

		private void PagerPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
		{
			if (e.Position < _tabs.Count && _selected != _tabs[e.Position])
				_tabs[e.Position].Select();
		}

		private void FillFromPager()
		{
			RemoveAllTabs();
			var adapter = _pager.Adapter;
			if (adapter == null)
				return;
			for (var i = 0; i < adapter.Count; i++)
				AddTab(NewTab().SetText(adapter.GetPageTitleFormatted(i)), false);
			if (_tabs.Count > 0)
				_tabs[Math.Min(_pager.CurrentItem, _tabs.Count - 1)].Select();
		}

		public sealed class Tab : Java.Lang.Object
		{
			private readonly TabLayout _parent;

			internal Tab(TabLayout parent)
			{
				_parent = parent;
				View = new TabView(parent.Context, this);
			}

			public string Text { get; private set; }
			public Drawable Icon { get; private set; }
			public TabView View { get; }
			public int Position => _parent._tabs.IndexOf(this);
			public bool IsSelected => _parent._selected == this;

			public Tab SetText(string text) { Text = text; return this; }
			public Tab SetText(Java.Lang.ICharSequence text) { Text = text?.ToString(); return this; }
			public Tab SetIcon(Drawable icon) { Icon = icon; return this; }
			public void Select() => _parent.SelectTab(this);
		}

		public class TabView : LinearLayout
		{
			internal TabView(Context context, Tab tab) : base(context) { Tab = tab; }
			public Tab Tab { get; }
		}

		public interface IOnTabSelectedListener : IJavaObject
		{
			void OnTabSelected(Tab tab);
			void OnTabUnselected(Tab tab);
			void OnTabReselected(Tab tab);
		}

		public class TabSelectedEventArgs : EventArgs
		{
			public TabSelectedEventArgs(Tab tab) { Tab = tab; }
			public Tab Tab { get; }
		}

		public class TabUnselectedEventArgs : EventArgs
		{
			public TabUnselectedEventArgs(Tab tab) { Tab = tab; }
			public Tab Tab { get; }
		}

		public class TabReselectedEventArgs : EventArgs
		{
			public TabReselectedEventArgs(Tab tab) { Tab = tab; }
			public Tab Tab { get; }
		}
	}
}

namespace Google.Android.Material.AppBar
{
	public class AppBarLayout : LinearLayout
	{
		public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = global::Android.Widget.Orientation.Vertical; }
	}
}

namespace Google.Android.Material.Navigation
{
	public class NavigationView : FrameLayout
	{
		private global::Android.Views.Menu _menu;
		private IOnNavigationItemSelectedListener _listener;

		public NavigationView(Context context) : base(context) { }
		public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

		public IMenu Menu => _menu ?? (_menu = new global::Android.Views.Menu(Context));

		internal bool PickItem(IMenuItem item)
		{
			if (_listener != null && _listener.OnNavigationItemSelected(item))
				return true;
			if (NavigationItemSelected != null)
			{
				var args = new NavigationItemSelectedEventArgs(true, item);
				NavigationItemSelected(this, args);
				return args.Handled;
			}
			return false;
		}

		public interface IOnNavigationItemSelectedListener : IJavaObject
		{
			bool OnNavigationItemSelected(IMenuItem menuItem);
		}

		public class NavigationItemSelectedEventArgs : EventArgs
		{
			public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem) { Handled = handled; MenuItem = menuItem; }
			public bool Handled { get; set; }
			public IMenuItem MenuItem { get; }
		}
	}
}

namespace Google.Android.Material.FloatingActionButton
{
	public class FloatingActionButton : ImageButton
	{
		public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}

namespace Google.Android.Material.Snackbar
{
	/// <summary>A shown snackbar stays in Device.Snackbars until its duration is up or it is dismissed; its action is tappable by the host.</summary>
	public class Snackbar : Java.Lang.Object
	{
		public const int LengthIndefinite = -2;
		public const int LengthShort = -1;
		public const int LengthLong = 0;
		private Action<View> _action;

		private Snackbar(View view, string text, int duration)
		{
			Parent = view;
			Text = text;
			Duration = duration;
			var layout = new FrameLayout(view?.Context ?? Device.EnsureApplication());
			// The message and action views of the material layout, found by their id names.
			layout.AddView(new TextView(layout.Context) { IdName = "snackbar_text", Text = text });
			// This button gets neither the action text nor a click handler here. In the Material
			// library, SetAction puts the text on this button and a click on it runs the handler;
			// here only PerformAction runs the handler.
			layout.AddView(new Button(layout.Context) { IdName = "snackbar_action" });
			View = layout;
		}

		public View View { get; }
		internal View Parent { get; }
		public string Text { get; private set; }
		public int Duration { get; set; }
		public string ActionText { get; private set; }

		public static Snackbar Make(View view, string text, int duration) => new Snackbar(view, text, duration);
		public Snackbar SetAction(string text, Action<View> clickHandler) { ActionText = text; _action = clickHandler; return this; }

		public void Show()
		{
			Device.Snackbars.Add(this);
			if (Duration != LengthIndefinite)
				Device.Loop.Post(Dismiss, TimeSpan.FromMilliseconds(Duration == LengthShort ? 1500 : 2750), this);
		}

		public void Dismiss() => Device.Snackbars.Remove(this);

		/// <summary>The host taps the action.</summary>
		public void PerformAction()
		{
			// The handler gets the whole snackbar layout here, whereas in the Material library it
			// gets the action button that was clicked.
			_action?.Invoke(View);
			Dismiss();
		}
	}
}
