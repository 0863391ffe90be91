namespace WelriVio.UI.Lookups
{
    /// <summary>
    /// Options for quick lookup items (e.g., Favorites and Recently Used)
    /// </summary>
    [System.Flags]
    public enum QuickItemOptions
    {
        /// <summary>
        /// Flags enum; FavoritesAndRecentlyUsed equals 3, both bits set.
        /// </summary>
        None = 0,
        Favorites = 1,
        RecentlyUsed = 2,
        FavoritesAndRecentlyUsed = Favorites + RecentlyUsed,
    }
}
