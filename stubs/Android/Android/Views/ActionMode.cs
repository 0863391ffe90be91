// Stand-in for action modes (the contextual action bar): its menu is what the host lists under "menu" while it is on.
using System;
using Android.Runtime;
using Android.StandIn;

namespace Android.Views
{
	public abstract class ActionMode : Java.Lang.Object
	{
		public interface ICallback : IJavaObject
		{
			bool OnCreateActionMode(ActionMode mode, IMenu menu);
			bool OnPrepareActionMode(ActionMode mode, IMenu menu);
			bool OnActionItemClicked(ActionMode mode, IMenuItem item);
			void OnDestroyActionMode(ActionMode mode);
		}
	}

	/// <summary>The one action mode on screen (for either ActionMode type); back or Finish ends it.</summary>
	internal sealed class ActionModeState
	{
		public ActionModeState(IMenu menu, Func<IMenuItem, bool> pick, Action finish)
		{
			Menu = menu;
			Pick = pick;
			Finish = finish;
		}

		public IMenu Menu { get; }
		public Func<IMenuItem, bool> Pick { get; }
		public Action Finish { get; }
	}
}
