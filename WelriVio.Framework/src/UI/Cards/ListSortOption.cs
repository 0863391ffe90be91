using WelriVio.Database;

namespace WelriVio.Framework.UI.Cards
{
    /// <summary>
    /// One entry of a list's sort menu: an attribute and the order it is sorted in (none while
    /// not sorted), or the entry that turns sorting off.
    /// </summary>
    public sealed class ListSortOption
    {
        public string Label { get; }
        public string Attribute { get; }
        public ESortOrder? SortOrder { get; set; }
        public bool IsNone => Attribute == null;

        public ListSortOption(string label, string attribute, ESortOrder? sortOrder = null)
        {
            Label = label;
            Attribute = attribute;
            SortOrder = sortOrder;
        }
    }
}
