/*
 * Searches the visual tree for the first descendant or nearest ancestor of a type, returning null
 * if none.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace WelriVio.UI.Helpers
{
	public static class VisualTreeUtilities
	{
		public static T GetVisualChild<T>(DependencyObject parent) where T : DependencyObject
		{
			T childItem = null;
			int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
			// Depth-first: each child's whole subtree is searched before the next sibling.
			for (int i = 0; i < childrenCount; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				childItem = (child as T);
				if (childItem == null)
				{
					childItem = GetVisualChild<T>(child);
				}
				if (childItem != null)
				{
					break;
				}
			}
			return childItem;
		}

		public static T GetVisualParent<T>(DependencyObject child) where T : DependencyObject
		{
			// The child itself is never tested; the walk starts at its parent.
			DependencyObject parent = VisualTreeHelper.GetParent(child);
			if (parent == null)
			{
				return null;
			}
			T val = parent as T;
			if (val != null)
			{
				return val;
			}
			return GetVisualParent<T>(parent);
		}
	}
}
