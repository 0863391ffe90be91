using WelriVio.UI.Services;
using System.Collections.Generic;

namespace WelriVio.UI.Controls
{
	/// <summary>
	/// Insert a bookmark button in the context of the tool bar menu item.
	/// </summary>
	public interface IHasBookmarkButton
	{

		/// <summary>
		/// Controls the flag to include the bookmark item in the menus.
		/// </summary>
		bool ShowBookMarkIcon { get; set; }

		/// <summary>
		/// List of bookmark items available to be added in the tool bar menu bookmark item.
		/// </summary>
		List<BookmarkItem> BookmarkItems { get; set; }
	}
}
