// Stand-in for the user's finger and keyboard: tap, type, pick, check, back, menus and dialog buttons, by view id name or text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
	/// <summary>What the host (or a test) does to the screen. Each call runs on the UI thread and pumps it afterwards.</summary>
	public static class Driver
	{
		/// <summary>A view by id name, text, content description, tab text or class name ("name@2" for the second match), top window first.</summary>
		public static View Find(string target)
		{
			var nth = 1;
			var at = target.LastIndexOf('@');
			if (at > 0 && int.TryParse(target.Substring(at + 1), out var n))
			{
				nth = n;
				target = target.Substring(0, at);
			}
			Device.AfterWork();
			// An expanded action view (a menu's search box) is on screen in the action bar.
			var options = Device.CurrentActivity?.OptionsMenu;
			var actionViews = options == null ? Enumerable.Empty<View>() : Screen.Visible(options).Where(i => i.IsActionViewExpanded).Select(i => i.ActionView);
			var windows = Device.Windows().Reverse().Concat(actionViews).ToList();
			foreach (var match in new Func<View, bool>[]
			{
				v => v.IdName == target,
				v => v is TextView t && string.Equals(t.Text?.Trim(), target, StringComparison.OrdinalIgnoreCase),
				v => string.Equals(v.ContentDescription, target, StringComparison.OrdinalIgnoreCase),
				v => v is TextView t && string.Equals(t.Hint, target, StringComparison.OrdinalIgnoreCase),
				v => v is TextView t && t.Text != null && t.Text.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0,
				v => v.GetType().Name == target,
			})
			{
				var found = windows.SelectMany(w => All(w)).Where(match).Skip(nth - 1).FirstOrDefault();
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>The views the user can see, in order (hidden pager pages and gone views left out).</summary>
		internal static IEnumerable<View> All(View v)
		{
			if (v.Visibility == ViewStates.Gone)
				yield break;
			yield return v;
			if (!(v is ViewGroup g))
				yield break;
			var pager = v as AndroidX.ViewPager.Widget.ViewPager;
			foreach (var c in g.Children.ToArray())
				if (pager == null || pager.IsCurrentPage(c))
					foreach (var d in All(c))
						yield return d;
		}

		private static View Require(string target) => Find(target) ?? throw new ArgumentException("no view \"" + target + "\" on screen");

		private static void Run(Action action)
		{
			Device.Loop.Send(_ => action(), null);
			Device.Pump();
		}

		public static void Tap(string target)
		{
			var tab = FindTab(target);
			if (tab != null && Find(target) == null)
			{
				Run(tab.Select);
				return;
			}
			var view = Require(target);
			Run(() => Tap(view));
		}

		private static Google.Android.Material.Tabs.TabLayout.Tab FindTab(string text) =>
			Device.Windows().Reverse().SelectMany(w => All(w)).OfType<Google.Android.Material.Tabs.TabLayout>()
				.SelectMany(t => t.Tabs).FirstOrDefault(t => string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase));

		/// <summary>A tap: the row of a list (item click) unless something in the row takes the click itself, else the nearest tappable view up the tree.</summary>
		public static void Tap(View view)
		{
			for (var v = view; v != null; v = v.Parent as View)
			{
				if (v.Parent is AdapterView list && !(list is AbsSpinner))
				{
					var pos = list.IndexOfChild(v) + list.FirstVisiblePosition;
					list.PerformItemClick(v, pos, list.GetItemIdAtPosition(pos));
					return;
				}
				if (v.HasClickHandler || v.Clickable || v is CompoundButton || v is EditText)
				{
					if (v is EditText)
						v.RequestFocus();
					v.PerformClick();
					return;
				}
			}
			var now = OS.SystemClock.UptimeMillis();
			view.DispatchTouchEvent(MotionEvent.Obtain(now, now, MotionEventActions.Down, 1, 1, MetaKeyStates.None));
			view.DispatchTouchEvent(MotionEvent.Obtain(now, now + 50, MotionEventActions.Up, 1, 1, MetaKeyStates.None));
		}

		public static void LongPress(string target)
		{
			var view = Require(target);
			Run(() =>
			{
				for (var v = view; v != null; v = v.Parent as View)
				{
					if (v.Parent is AdapterView list && !(list is AbsSpinner))
					{
						var pos = list.IndexOfChild(v) + list.FirstVisiblePosition;
						if (list.PerformItemLongClick(v, pos, list.GetItemIdAtPosition(pos)))
							return;
					}
					if (v.LongClickable && v.PerformLongClick())
						return;
				}
			});
		}

		/// <summary>Types into a text field (replacing its text), or sets a date, time, search query, slider value.</summary>
		public static void Type(string target, string text)
		{
			var view = Require(target);
			if (view is ViewGroup && !(view is SearchView || view is DatePicker || view is TimePicker || view is CalendarView))
				view = view.FindView(v => v is EditText) ?? view;
			Run(() =>
			{
				switch (view)
				{
					case EditText e:
						e.RequestFocus();
						Device.KeyboardShown = true;
						if (e.EditableText is Text.SpannableStringBuilder editable)
							editable.Replace(0, editable.Length(), new Java.Lang.String(text));
						else
							e.Text = text;
						break;
					case SearchView s:
						s.SetQuery(text, false);
						break;
					case DatePicker d:
						var date = DateTime.Parse(text, CultureInfo.InvariantCulture);
						d.UpdateDate(date.Year, date.Month - 1, date.Day);
						break;
					case TimePicker t:
						var time = TimeSpan.Parse(text, CultureInfo.InvariantCulture);
						t.Hour = time.Hours;
						t.Minute = time.Minutes;
						break;
					case CalendarView c:
						c.Pick(DateTime.Parse(text, CultureInfo.InvariantCulture));
						break;
					case SeekBar b:
						b.Drag(int.Parse(text, CultureInfo.InvariantCulture));
						break;
					default:
						throw new ArgumentException(target + " is a " + view.GetType().Name + ": nothing to type into");
				}
			});
		}

		/// <summary>The keyboard's action key on a text field (Done, Next, Search...).</summary>
		public static void Enter(string target)
		{
			var view = Require(target);
			Run(() =>
			{
				if (view is SearchView s)
					s.SetQuery(s.Query, true);
				else if (view is TextView t)
					t.OnEditorAction(t.ImeOptions & Views.InputMethods.ImeAction.ImeMaskAction);
				else
					throw new ArgumentException(target + " is not a text field");
			});
		}

		/// <summary>Picks row <paramref name="row"/> of a list, spinner, pager, tab row or dialog list ("dialog").</summary>
		public static void Pick(string target, int row)
		{
			var view = target == "dialog" ? Device.Dialogs.LastOrDefault()?.Window.DecorView.FindView(v => v is ListView) : Require(target);
			if (view == null)
				throw new ArgumentException("no list in the dialog");
			for (var v = view; v != null; v = v.Parent as View)
			{
				switch (v)
				{
					case AbsSpinner spinner:
						Run(() => spinner.SetSelection(row));
						return;
					case AdapterView list:
						Run(() =>
						{
							var rowView = list.RowView(row);
							list.PerformItemClick(rowView, row, list.GetItemIdAtPosition(row));
						});
						return;
					case AndroidX.RecyclerView.Widget.RecyclerView recycler:
						Run(() =>
						{
							var holder = recycler.FindViewHolderForAdapterPosition(row) ?? throw new ArgumentException("row " + row + " is not shown");
							Tap(holder.ItemView.FindView(x => x.HasClickHandler) ?? holder.ItemView);
						});
						return;
					case AndroidX.ViewPager.Widget.ViewPager pager:
						Run(() => pager.SetCurrentItem(row, false));
						return;
					case Google.Android.Material.Tabs.TabLayout tabs:
						Run(() => tabs.GetTabAt(row)?.Select());
						return;
					case Syncfusion.Android.Buttons.SfSegmentedControl segments:
						Run(() => segments.SelectedIndex = row);
						return;
				}
			}
			throw new ArgumentException(target + " is not a list");
		}

		/// <summary>Sets a check box, switch or radio button (a tap when it is not already so).</summary>
		public static void Check(string target, bool on)
		{
			var view = Require(target);
			var box = view as ICheckable ?? throw new ArgumentException(target + " cannot be checked");
			if (box.Checked != on)
				Run(() => Tap(view));
		}

		/// <summary>The back key: ends a popup, closes the keyboard or top dialog, ends the activity's action mode, else goes to the activity.</summary>
		public static void Back()
		{
			Run(() =>
			{
				if (Device.OpenMenu != null)
				{
					var m = Device.OpenMenu;
					Device.OpenMenu = null;
					m.Dismissed?.Invoke();
					return;
				}
				if (Device.KeyboardShown)
				{
					Device.KeyboardShown = false;
					return;
				}
				var dialog = Device.Dialogs.LastOrDefault();
				if (dialog != null)
				{
					var down = new KeyEvent(KeyEventActions.Down, Keycode.Back);
					if (!dialog.DispatchKey(down))
						dialog.OnBackPressed();
					return;
				}
				if (Device.ActionMode != null)
				{
					Device.ActionMode.Finish();
					return;
				}
				var activity = Device.CurrentActivity;
				if (activity == null)
					return;
				if (!activity.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Back)))
					activity.OnBackPressed();
				activity.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Back));
			});
		}

		/// <summary>The menu items the user can pick now: action mode, popup, or the options menu and toolbar menus.</summary>
		public static IList<IMenuItem> CurrentMenuItems()
		{
			if (Device.ActionMode != null)
				return Screen.Visible(Device.ActionMode.Menu).ToList();
			if (Device.OpenMenu != null)
				return Screen.Visible(Device.OpenMenu.Menu).ToList();
			var drawer = OpenDrawer();
			if (drawer != null)
				return Screen.Visible(drawer.Menu).ToList();
			var items = new List<IMenuItem>();
			var activity = Device.CurrentActivity;
			if (activity == null)
				return items;
			if (activity.OptionsMenu != null)
				items.AddRange(Screen.Visible(activity.OptionsMenu));
			return items;
		}

		/// <summary>A navigation menu (drawer) on screen.</summary>
		private static Google.Android.Material.Navigation.NavigationView OpenDrawer() =>
			Device.Windows().Reverse().SelectMany(w => All(w)).OfType<Google.Android.Material.Navigation.NavigationView>().FirstOrDefault();

		/// <summary>True when the activity shows a navigation (up) button.</summary>
		internal static bool HasUp(Activity activity) =>
			(activity.ActionBar?.HomeAsUp ?? false) || activity.HasWindow && activity.Window.DecorView.FindView(v => v is AndroidX.AppCompat.Widget.Toolbar t && t.HasNavigation) != null;

		/// <summary>Picks a menu item (of the open drawer, if any) by title or id name; "up" is the home/navigation button; "overflow" opens the options menu.</summary>
		public static void Menu(string item)
		{
			Run(() =>
			{
				var activity = Device.CurrentActivity;
				if (string.Equals(item, "up", StringComparison.OrdinalIgnoreCase) || string.Equals(item, "home", StringComparison.OrdinalIgnoreCase))
				{
					var bar = activity?.Window.DecorView.FindView(v => v is AndroidX.AppCompat.Widget.Toolbar t && t.HasNavigation) as AndroidX.AppCompat.Widget.Toolbar
						?? (activity as AndroidX.AppCompat.App.AppCompatActivity)?.SupportToolbar;
					if (bar != null)
						bar.PerformNavigationClick();
					else
						activity?.SelectOptionsItem(new Views.Menu(activity).Add(0, Android.Resource.Id.Home, 0, "Up"));
					return;
				}
				IMenuItem Match(IEnumerable<IMenuItem> items) =>
					items.FirstOrDefault(i => string.Equals(i.TitleFormatted?.ToString(), item, StringComparison.OrdinalIgnoreCase))
					?? items.FirstOrDefault(i => ResourceTable.NamesOf("id", i.ItemId).Contains(item))
					?? items.FirstOrDefault(i => i.TitleFormatted?.ToString().IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0);
				if (Device.ActionMode != null)
				{
					var picked = Match(Screen.Visible(Device.ActionMode.Menu)) ?? throw new ArgumentException("no menu item " + item);
					Device.ActionMode.Pick(picked);
					return;
				}
				if (Device.OpenMenu != null)
				{
					var popup = Device.OpenMenu;
					var picked = Match(Screen.Visible(popup.Menu)) ?? throw new ArgumentException("no menu item " + item);
					if (Device.OpenMenu == popup)
						Device.OpenMenu = null;
					popup.Pick(picked);
					return;
				}
				var drawer = OpenDrawer();
				if (drawer != null)
				{
					drawer.PickItem(Match(Screen.Visible(drawer.Menu)) ?? throw new ArgumentException("no menu item " + item));
					return;
				}
				var options = activity?.OptionsMenu;
				var option = options == null ? null : Match(Screen.Visible(options));
				if (option != null && option.IsEnabled)
				{
					if (option.HasSubMenu)
						Device.OpenMenu = new PopupMenuState(option.SubMenu, activity.SelectOptionsItem, null);
					else
					{
						activity.SelectOptionsItem(option);
						// A collapsible action view (a search box) opens in the action bar.
						option.ExpandActionView();
					}
					return;
				}
				foreach (var bar in Device.Windows().Reverse().SelectMany(w => All(w)).OfType<AndroidX.AppCompat.Widget.Toolbar>())
				{
					var own = bar.OwnMenu == null ? null : Match(Screen.Visible(bar.OwnMenu));
					if (own != null)
					{
						bar.PickItem(own);
						return;
					}
				}
				throw new ArgumentException("no menu item " + item);
			});
		}

		/// <summary>Taps a shown notification (by its title or text): its content intent is sent; one set to auto-cancel goes away.</summary>
		public static void TapNotification(string target)
		{
			var n = Device.Notifications.LastOrDefault(x => string.Equals(x.Title, target, StringComparison.OrdinalIgnoreCase) || string.Equals(x.Text, target, StringComparison.OrdinalIgnoreCase))
				?? throw new ArgumentException("no notification \"" + target + "\"");
			Run(() =>
			{
				if (n.AutoCancel)
					Device.Notifications.Remove(n);
				n.ContentIntent?.Send();
			});
		}

		/// <summary>Taps a button of the top dialog (by text, or positive/negative/neutral), or a snackbar's action.</summary>
		public static void DialogButton(string button)
		{
			var snack = Device.Snackbars.LastOrDefault(s => string.Equals(s.ActionText, button, StringComparison.OrdinalIgnoreCase));
			if (snack != null)
			{
				Run(snack.PerformAction);
				return;
			}
			var dialog = Device.Dialogs.LastOrDefault() ?? throw new ArgumentException("no dialog open");
			var ids = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
			{
				["positive"] = Android.Resource.Id.Button1,
				["negative"] = Android.Resource.Id.Button2,
				["neutral"] = Android.Resource.Id.Button3,
			};
			var view = ids.TryGetValue(button, out var id) ? dialog.Window.DecorView.FindViewById(id) : null;
			view = view ?? All(dialog.Window.DecorView).OfType<Button>().FirstOrDefault(b => string.Equals(b.Text?.Trim(), button, StringComparison.OrdinalIgnoreCase));
			view = view ?? All(dialog.Window.DecorView).FirstOrDefault(v => v.IdName == button);
			if (view == null)
				throw new ArgumentException("no button \"" + button + "\" in the dialog");
			Run(() => Tap(view));
		}
	}
}
