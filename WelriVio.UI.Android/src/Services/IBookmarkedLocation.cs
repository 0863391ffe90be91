using WelriVio.UI.Controls;

namespace WelriVio.UI.Services
{
	/// <summary>
	/// Implementers supply the single entry this location adds to the bookmarks sub-menu.
	/// </summary>
	public interface IBookmarkedLocation
    {
		/// <summary>
		/// A menu item to include in the bookmarks sub-menu.
		/// </summary>
		BookmarkItem BookmarkMenuItem { get; }

    }
}
