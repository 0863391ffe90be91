// Stand-in for the phone's display: a text picture of what is on screen (activity, views with ids and texts, dialogs, toasts, menus).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
	public static class Screen
	{
		/// <summary>Everything on screen, as text.</summary>
		public static string Describe()
		{
			Device.AfterWork();
			var sb = new StringBuilder();
			var activity = Device.CurrentActivity;
			if (activity == null)
				sb.AppendLine(Device.AppClosed ? "== (app closed)" : "== (no activity)");
			else
			{
				var bar = activity.ActionBar;
				var title = bar?.Title ?? activity.Title;
				sb.Append("== ").Append(activity.GetType().Name).Append(" \"").Append(title).Append('"');
				if (!string.IsNullOrEmpty(bar?.Subtitle))
					sb.Append(" \"").Append(bar.Subtitle).Append('"');
				sb.AppendLine();
				var menu = MenuLine(Driver.CurrentMenuItems());
				if (Driver.HasUp(activity))
					menu = menu == null ? "up" : "up, " + menu;
				if (menu != null)
					sb.AppendLine("   menu: " + menu);
				if (activity.HasWindow)
					Print(sb, activity.Window.DecorView, 1);
			}
			foreach (var d in Device.Dialogs)
			{
				sb.Append("-- dialog");
				if (!string.IsNullOrEmpty(d.TitleText))
					sb.Append(" \"").Append(d.TitleText).Append('"');
				sb.AppendLine();
				Print(sb, d.Window.DecorView, 1);
			}
			if (Device.ActionMode != null)
				sb.AppendLine("-- action mode: " + MenuLine(Visible(Device.ActionMode.Menu)));
			if (Device.OpenMenu != null)
				sb.AppendLine("-- popup menu: " + MenuLine(Visible(Device.OpenMenu.Menu)));
			foreach (var s in Device.Snackbars)
				sb.AppendLine("-- snackbar: \"" + s.Text + "\"" + (s.ActionText != null ? " [" + s.ActionText + "]" : ""));
			foreach (var t in Device.Toasts)
				sb.AppendLine("-- toast: \"" + (t.Text ?? Summary(t.View)) + "\"");
			// Each toast is listed by one Describe call and then dropped, whereas on a device it
			// stays shown for its duration.
			Device.Toasts.Clear();
			foreach (var n in Device.Notifications)
				sb.AppendLine("-- notification: \"" + n.Title + "\" " + n.Text);
			foreach (var i in Device.ExternalIntents)
				sb.AppendLine("-- external activity: " + i);
			Device.ExternalIntents.Clear();
			if (Device.KeyboardShown)
				sb.AppendLine("-- keyboard shown");
			foreach (var e in Device.Crashes)
				sb.AppendLine("-- crash: " + e.GetType().FullName + ": " + e.Message + Environment.NewLine + e.StackTrace);
			Device.Crashes.Clear();
			return sb.ToString();
		}

		internal static IEnumerable<IMenuItem> Visible(IMenu menu)
		{
			for (var i = 0; i < menu.Size(); i++)
				if (menu.GetItem(i).IsVisible)
					yield return menu.GetItem(i);
		}

		private static string MenuLine(IEnumerable<IMenuItem> items)
		{
			var list = items.Select(i => (i.TitleFormatted?.ToString() ?? ResourceTable.NameOf("id", i.ItemId) ?? "?") + (i.IsEnabled ? "" : " (disabled)") + (i.IsCheckable ? (i.IsChecked ? " [x]" : " [ ]") : "")).ToList();
			return list.Count == 0 ? null : string.Join(", ", list);
		}

		/// <summary>Plain containers with no id and nothing to tap are not printed (their children are).</summary>
		private static bool Anonymous(View v) =>
			v.IdName == null && !v.HasClickHandler && (v.GetType() == typeof(LinearLayout) || v.GetType() == typeof(FrameLayout) || v.GetType() == typeof(RelativeLayout)
				|| v.GetType() == typeof(ScrollView) || v.GetType() == typeof(TableRow) || v.GetType() == typeof(TableLayout) || v.GetType() == typeof(HorizontalScrollView)
				|| v.GetType().Name == "LinearLayoutCompat" || v.GetType().Name == "CoordinatorLayout" || v.GetType().Name == "NestedScrollView" || v.GetType().Name == "CardView" || v.GetType().Name == "AppBarLayout");

		private static void Print(StringBuilder sb, View v, int depth)
		{
			if (v.Visibility == ViewStates.Gone)
				return;
			var printed = !(v is FrameLayout f && f.IsDecor) && v.Id != Android.Resource.Id.Content && !Anonymous(v);
			if (printed)
				sb.Append(new string(' ', depth * 2)).AppendLine(Line(v));
			var inner = printed ? depth + 1 : depth;
			switch (v)
			{
				case AdapterView list when !(list is AbsSpinner):
					PrintRows(sb, list.Children, inner, list.Count);
					return;
				case AndroidX.RecyclerView.Widget.RecyclerView recycler:
					PrintRows(sb, recycler.Children, inner, recycler.GetAdapter()?.ItemCount ?? 0);
					return;
				case AbsSpinner _:
					return;
				case AndroidX.ViewPager.Widget.ViewPager pager:
					foreach (var c in pager.Children.Where(pager.IsCurrentPage))
						Print(sb, c, inner);
					return;
				case ViewGroup g:
					foreach (var c in g.Children)
						Print(sb, c, inner);
					return;
			}
		}

		private static void PrintRows(StringBuilder sb, IReadOnlyList<View> rows, int depth, int count)
		{
			for (var i = 0; i < rows.Count; i++)
				if (rows[i].Visibility != ViewStates.Gone)
					sb.Append(new string(' ', depth * 2)).Append('[').Append(i).Append("] ").AppendLine(Summary(rows[i]));
			if (count > rows.Count)
				sb.Append(new string(' ', depth * 2)).AppendLine("... " + (count - rows.Count) + " more rows");
		}

		/// <summary>A row in one line: the texts shown in it.</summary>
		internal static string Summary(View v)
		{
			var texts = new List<string>();
			Collect(v, texts);
			return "\"" + string.Join(" | ", texts) + "\"";
		}

		private static void Collect(View v, List<string> texts)
		{
			if (v == null || v.Visibility != ViewStates.Visible)
				return;
			if (v is TextView t && !string.IsNullOrEmpty(t.Text))
				texts.Add((t is ICheckable c ? (c.Checked ? "[x] " : "[ ] ") : "") + OneLine(t.Text));
			else if (v is ICheckable c2)
				texts.Add(c2.Checked ? "[x]" : "[ ]");
			if (v is ViewGroup g)
				foreach (var child in g.Children)
					Collect(child, texts);
		}

		private static string OneLine(string s) => s.Replace("\r", "").Replace("\n", "\\n");

		private static string Line(View v)
		{
			var sb = new StringBuilder(ShortType(v));
			if (v.IdName != null)
				sb.Append(" #").Append(v.IdName);
			switch (v)
			{
				case EditText e:
					sb.Append(" \"").Append(OneLine(e.Text)).Append('"');
					if (!string.IsNullOrEmpty(e.Hint))
						sb.Append(" hint=\"").Append(e.Hint).Append('"');
					if ((e.InputType & Text.InputTypes.TextVariationPassword) == Text.InputTypes.TextVariationPassword)
						sb.Append(" (password)");
					if (!string.IsNullOrEmpty(e.Error))
						sb.Append(" error=\"").Append(e.Error).Append('"');
					break;
				case CompoundButton cb:
					sb.Append(cb.Checked ? " [x]" : " [ ]");
					if (!string.IsNullOrEmpty(cb.Text))
						sb.Append(" \"").Append(OneLine(cb.Text)).Append('"');
					break;
				case TextView t:
					if (t is ICheckable chk)
						sb.Append(chk.Checked ? " [x]" : " [ ]");
					sb.Append(" \"").Append(OneLine(t.Text)).Append('"');
					if (!string.IsNullOrEmpty(t.Error))
						sb.Append(" error=\"").Append(t.Error).Append('"');
					break;
				case AbsSpinner s:
					sb.Append(" = ").Append(s.SelectedItemPosition >= 0 && s.Adapter != null && s.SelectedItemPosition < s.Adapter.Count ? Summary(s.Adapter.GetView(s.SelectedItemPosition, null, s)) : "(none)");
					sb.Append(" (").Append(s.Count).Append(" items)");
					break;
				case SearchView sv:
					sb.Append(" \"").Append(sv.Query).Append('"');
					break;
				case ProgressBar p:
					if (!p.Indeterminate)
						sb.Append(' ').Append(p.Progress).Append('/').Append(p.Max);
					break;
				case DatePicker dp:
					sb.Append(' ').Append(dp.DateTime.ToString("yyyy-MM-dd"));
					break;
				case TimePicker tp:
					sb.Append(' ').Append(tp.Hour.ToString("00")).Append(':').Append(tp.Minute.ToString("00"));
					break;
				case Google.Android.Material.Tabs.TabLayout tabs:
					sb.Append(" tabs: ").Append(string.Join(" ", tabs.Tabs.Select(x => x.IsSelected ? "[" + x.Text + "]" : x.Text)));
					break;
				case AndroidX.AppCompat.Widget.Toolbar bar:
					sb.Append(" \"").Append(bar.Title).Append('"');
					if (bar.OwnMenu != null && bar.OwnMenu.Size() > 0)
						sb.Append(" menu: ").Append(MenuLine(Visible(bar.OwnMenu)));
					break;
				case Webkit.WebView web:
					sb.Append(' ').Append(web.Url);
					break;
			}
			if (!string.IsNullOrEmpty(v.ContentDescription) && !(v is TextView))
				sb.Append(" \"").Append(v.ContentDescription).Append('"');
			if (!v.Enabled)
				sb.Append(" (disabled)");
			if (v.Visibility == ViewStates.Invisible)
				sb.Append(" (invisible)");
			if (v.IsFocused)
				sb.Append(" (focused)");
			if (v.HasClickHandler && !(v is Button) && !(v is EditText))
				sb.Append(" (tappable)");
			return sb.ToString();
		}

		private static bool Platform(Type t) => t.Namespace != null && (t.Namespace.StartsWith("Android", StringComparison.Ordinal) || t.Namespace.StartsWith("Google", StringComparison.Ordinal));

		/// <summary>The view's class; an app class also names the platform class it extends.</summary>
		private static string ShortType(View v)
		{
			var t = v.GetType();
			if (Platform(t))
				return t.Name;
			var platform = t.BaseType;
			while (platform != null && !Platform(platform))
				platform = platform.BaseType;
			return t.Name + ":" + platform?.Name;
		}
	}
}
