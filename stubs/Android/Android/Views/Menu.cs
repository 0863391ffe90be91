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
		IMenuItem Add(int groupId, int itemId, int order, string title);
		IMenuItem FindItem(int id);
		IMenuItem GetItem(int index);
		int Size();
		void RemoveItem(int id);
		void Clear();
		void SetGroupCheckable(int group, bool checkable, bool exclusive);
	}

	public interface ISubMenu : IMenu
	{
	}

	public interface IContextMenu : IMenu
	{
		IContextMenu SetHeaderTitle(string title);
	}

	public interface IContextMenuContextMenuInfo : IJavaObject { }

	public interface IMenuItemOnMenuItemClickListener : IJavaObject
	{
		bool OnMenuItemClick(IMenuItem item);
	}

	public interface IMenuItemOnActionExpandListener : IJavaObject
	{
		bool OnMenuItemActionExpand(IMenuItem item);
	}

	public interface IMenuItem : IJavaObject
	{
		int ItemId { get; }
		int Order { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
		bool IsVisible { get; }
		bool IsEnabled { get; }
		bool IsChecked { get; }
		bool IsCheckable { get; }
		bool HasSubMenu { get; }
		ISubMenu SubMenu { get; }
		View ActionView { get; }
		bool IsActionViewExpanded { get; }
		IMenuItem SetTitle(string title);
		IMenuItem SetIcon(Drawable icon);
		IMenuItem SetVisible(bool visible);
		IMenuItem SetEnabled(bool enabled);
		IMenuItem SetChecked(bool isChecked);
		void SetShowAsAction(ShowAsAction actionEnum);
		IMenuItem SetActionView(View view);
		IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener);
		bool ExpandActionView();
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

		public IMenuItem Add(string title) => Add(0, 0, 0, title);

		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			var item = new MenuItem(this, groupId, itemId, order, title);
			var i = _items.FindLastIndex(x => x.Order <= order);
			_items.Insert(i + 1, item);
			return item;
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
		/// <summary>
		/// Removes every item with this id, unlike Android, which removes only the first match.
		/// </summary>
		public void RemoveItem(int id) => _items.RemoveAll(i => i.ItemId == id);
		public void Clear() => _items.Clear();
		/// <summary>
		/// The exclusive flag is ignored, so checking one item never unchecks the others in the
		/// group as it does in Android.
		/// </summary>
		public void SetGroupCheckable(int group, bool checkable, bool exclusive) => _items.Where(i => i.GroupId == group).ToList().ForEach(i => i.SetCheckable(checkable));
	}

	internal class SubMenu : Menu, ISubMenu
	{
		internal SubMenu(Context context, MenuItem item) : base(context)
		{
			Item = item;
		}

		public IMenuItem Item { get; }
	}

	internal class ContextMenu : Menu, IContextMenu
	{
		internal ContextMenu(Context context) : base(context) { }

		public string HeaderTitle { get; private set; }
		public IContextMenu SetHeaderTitle(string title) { HeaderTitle = title; return this; }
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
		public Drawable Icon { get; private set; }
		public bool IsVisible { get; private set; } = true;
		public bool IsEnabled { get; private set; } = true;
		public bool IsChecked { get; private set; }
		public bool IsCheckable { get; private set; }
		public bool HasSubMenu => Sub != null;
		public ISubMenu SubMenu => Sub;
		public View ActionView { get; private set; }
		public bool IsActionViewExpanded { get; private set; }

		public IMenuItem SetTitle(string title) { Title = title; return this; }
		public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }
		public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
		public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
		public IMenuItem SetChecked(bool isChecked) { IsChecked = isChecked; return this; }
		public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
		public void SetShowAsAction(ShowAsAction actionEnum) => ShowAsAction = actionEnum;
		public IMenuItem SetActionView(View view) { ActionView = view; return this; }
		public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener l) { _clickListener = l; return this; }

		/// <summary>
		/// Expands without needing ShowAsAction.CollapseActionView, unlike Android, which returns
		/// false unless that flag is set along with an action view.
		/// </summary>
		public bool ExpandActionView()
		{
			if (ActionView == null || IsActionViewExpanded)
				return false;
			if (_expandListener != null && !_expandListener.OnMenuItemActionExpand(this))
				return false;
			IsActionViewExpanded = true;
			return true;
		}

		internal bool RunClickListener() => _clickListener != null && _clickListener.OnMenuItemClick(this);

		public override string ToString() => Title;
	}
}
