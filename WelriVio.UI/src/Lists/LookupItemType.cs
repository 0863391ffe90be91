namespace WelriVio.UI.Lists
{
    /// <summary>
    /// Determines the type of item to display in <see cref="ListSource"/>.
    /// </summary>
    public enum LookupItemType
    {
        /// <summary>
        /// None is 0, so a default-initialised value reads as None.
        /// </summary>
        None = 0,
        Unknown,
        Search,
        Item,
        RecentlyUsed,
        Favorite
    }
}
