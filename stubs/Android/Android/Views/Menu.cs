// Stand-in for Android.Views menus (options, popup and context menus): items with their state, picked by the host.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.StandIn;

namespace Android.Views
{
	public interface IMenu : IJavaObject
	{
		IMenuItem Add(string title);
		IMenuItem Add(Java.Lang.ICharSequence title);
		IMenuItem Add(int titleRes);
		IMenuItem Add(int groupId, int itemId, int order, string title);
		IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title);
		IMenuItem Add(int groupId, int itemId, int order, int titleRes);
		ISubMenu AddSubMenu(string title);
		ISubMenu AddSubMenu(int groupId, int itemId, int order, string title);
		IMenuItem FindItem(int id);
		IMenuItem GetItem(int index);
		int Size();
		bool HasVisibleItems { get; }
		void RemoveItem(int id);
		void RemoveGroup(int groupId);
		void Clear();
		void SetGroupVisible(int group, bool visible);
		void SetGroupEnabled(int group, bool enabled);
		void SetGroupCheckable(int group, bool checkable, bool exclusive);
		void Close();
	}

	public interface ISubMenu : IMenu
	{
		IMenuItem Item { get; }
		ISubMenu SetHeaderTitle(string title);
		ISubMenu SetIcon(int iconRes);
	}

	public interface IContextMenu : IMenu
	{
		IContextMenu SetHeaderTitle(string title);
		IContextMenu SetHeaderTitle(int titleRes);
	}

	public interface IContextMenuContextMenuInfo : IJavaObject { }

	public interface IMenuItemOnMenuItemClickListener : IJavaObject
	{
		bool OnMenuItemClick(IMenuItem item);
	}

	public interface IMenuItemOnActionExpandListener : IJavaObject
	{
		bool OnMenuItemActionExpand(IMenuItem item);
		bool OnMenuItemActionCollapse(IMenuItem item);
	}

	public interface IMenuItem : IJavaObject
	{
		int ItemId { get; }
		int GroupId { get; }
		int Order { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
		Java.Lang.ICharSequence TitleCondensedFormatted { get; }
		Drawable Icon { get; }
		Intent Intent { get; }
		bool IsVisible { get; }
		bool IsEnabled { get; }
		bool IsChecked { get; }
		bool IsCheckable { get; }
		bool HasSubMenu { get; }
		ISubMenu SubMenu { get; }
		View ActionView { get; }
		bool IsActionViewExpanded { get; }
		IMenuItem SetTitle(string title);
		IMenuItem SetTitle(Java.Lang.ICharSequence title);
		IMenuItem SetTitle(int titleRes);
		IMenuItem SetTitleCondensed(string title);
		IMenuItem SetIcon(Drawable icon);
		IMenuItem SetIcon(int iconRes);
		IMenuItem SetVisible(bool visible);
		IMenuItem SetEnabled(bool enabled);
		IMenuItem SetChecked(bool isChecked);
		IMenuItem SetCheckable(bool checkable);
		IMenuItem SetIntent(Intent intent);
		void SetShowAsAction(ShowAsAction actionEnum);
		IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum);
		IMenuItem SetActionView(View view);
		IMenuItem SetActionView(int resId);
		IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener);
		IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener);
		bool ExpandActionView();
		bool CollapseActionView();
	}

	/// <summary>The stand-in's menu: a list of items, kept in order.</summary>
	internal class Menu : Java.Lang.Object, IMenu
	{
		private readonly List<MenuItem> _items = new List<MenuItem>();

		internal Menu(Context context)
		{
			Context = context;
		}

		internal Context Context { get; }

		public IReadOnlyList<MenuItem> Items => _items;

		public IMenuItem Add(string title) => Add(0, 0, 0, title);
		public IMenuItem Add(Java.Lang.ICharSequence title) => Add(0, 0, 0, title?.ToString());
		public IMenuItem Add(int titleRes) => Add(0, 0, 0, Context.GetString(titleRes));
		public IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title) => Add(groupId, itemId, order, title?.ToString());
		public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(groupId, itemId, order, Context.GetString(titleRes));

		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			var item = new MenuItem(this, groupId, itemId, order, title);
			var i = _items.FindLastIndex(x => x.Order <= order);
			_items.Insert(i + 1, item);
			return item;
		}

		public ISubMenu AddSubMenu(string title) => AddSubMenu(0, 0, 0, title);

		public ISubMenu AddSubMenu(int groupId, int itemId, int order, string title)
		{
			var item = (MenuItem)Add(groupId, itemId, order, title);
			item.Sub = new SubMenu(Context, item);
			return item.Sub;
		}

		public IMenuItem FindItem(int id)
		{
			foreach (var item in _items)
			{
				if (item.ItemId == id)
					return item;
				var inSub = item.Sub?.FindItem(id);
				if (inSub != null)
					return inSub;
			}
			return null;
		}

		public IMenuItem GetItem(int index) => _items[index];
		public int Size() => _items.Count;
		public bool HasVisibleItems => _items.Any(i => i.IsVisible);
		public void RemoveItem(int id) => _items.RemoveAll(i => i.ItemId == id);
		public void RemoveGroup(int groupId) => _items.RemoveAll(i => i.GroupId == groupId);
		public void Clear() => _items.Clear();
		public void SetGroupVisible(int group, bool visible) => _items.Where(i => i.GroupId == group).ToList().ForEach(i => i.SetVisible(visible));
		public void SetGroupEnabled(int group, bool enabled) => _items.Where(i => i.GroupId == group).ToList().ForEach(i => i.SetEnabled(enabled));
		public void SetGroupCheckable(int group, bool checkable, bool exclusive) => _items.Where(i => i.GroupId == group).ToList().ForEach(i => i.SetCheckable(checkable));
		public void Close() { }
	}

	internal class SubMenu : Menu, ISubMenu
	{
		internal SubMenu(Context context, MenuItem item) : base(context)
		{
			Item = item;
		}

		public IMenuItem Item { get; }
		public ISubMenu SetHeaderTitle(string title) => this;
		public ISubMenu SetIcon(int iconRes) => this;
	}

	internal class ContextMenu : Menu, IContextMenu
	{
		internal ContextMenu(Context context) : base(context) { }

		public string HeaderTitle { get; private set; }
		public IContextMenu SetHeaderTitle(string title) { HeaderTitle = title; return this; }
		public IContextMenu SetHeaderTitle(int titleRes) => SetHeaderTitle(Context.GetString(titleRes));
	}

	internal class MenuItem : Java.Lang.Object, IMenuItem
	{
		private readonly Menu _menu;
		private IMenuItemOnMenuItemClickListener _clickListener;
		private IMenuItemOnActionExpandListener _expandListener;

		internal MenuItem(Menu menu, int groupId, int itemId, int order, string title)
		{
			_menu = menu;
			GroupId = groupId;
			ItemId = itemId;
			Order = order;
			Title = title;
		}

		internal SubMenu Sub { get; set; }
		public string Title { get; private set; }
		public ShowAsAction ShowAsAction { get; private set; }
		public int ItemId { get; }
		public int GroupId { get; }
		public int Order { get; }
		public Java.Lang.ICharSequence TitleFormatted => Title == null ? null : new Java.Lang.String(Title);
		public Java.Lang.ICharSequence TitleCondensedFormatted => TitleFormatted;
		public Drawable Icon { get; private set; }
		public Intent Intent { get; private set; }
		public bool IsVisible { get; private set; } = true;
		public bool IsEnabled { get; private set; } = true;
		public bool IsChecked { get; private set; }
		public bool IsCheckable { get; private set; }
		public bool HasSubMenu => Sub != null;
		public ISubMenu SubMenu => Sub;
		public View ActionView { get; private set; }
		public bool IsActionViewExpanded { get; private set; }

		public IMenuItem SetTitle(string title) { Title = title; return this; }
		public IMenuItem SetTitle(Java.Lang.ICharSequence title) => SetTitle(title?.ToString());
		public IMenuItem SetTitle(int titleRes) => SetTitle(_menu.Context.GetString(titleRes));
		public IMenuItem SetTitleCondensed(string title) => this;
		public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }
		public IMenuItem SetIcon(int iconRes) { Icon = iconRes == 0 ? null : ResourceTable.Drawable(iconRes); return this; }
		public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
		public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
		public IMenuItem SetChecked(bool isChecked) { IsChecked = isChecked; return this; }
		public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
		public IMenuItem SetIntent(Intent intent) { Intent = intent; return this; }
		public void SetShowAsAction(ShowAsAction actionEnum) => ShowAsAction = actionEnum;
		public IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum) { ShowAsAction = actionEnum; return this; }
		public IMenuItem SetActionView(View view) { ActionView = view; return this; }
		public IMenuItem SetActionView(int resId) => SetActionView(LayoutInflater.From(_menu.Context).Inflate(resId, null));
		public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener l) { _clickListener = l; return this; }
		public IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener l) { _expandListener = l; return this; }

		public bool ExpandActionView()
		{
			if (ActionView == null || IsActionViewExpanded)
				return false;
			if (_expandListener != null && !_expandListener.OnMenuItemActionExpand(this))
				return false;
			IsActionViewExpanded = true;
			return true;
		}

		public bool CollapseActionView()
		{
			if (!IsActionViewExpanded)
				return false;
			if (_expandListener != null && !_expandListener.OnMenuItemActionCollapse(this))
				return false;
			IsActionViewExpanded = false;
			return true;
		}

		internal bool RunClickListener() => _clickListener != null && _clickListener.OnMenuItemClick(this);

		public override string ToString() => Title;
	}
}
