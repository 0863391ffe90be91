/*
 * Exposes the ListSortOptions of a sortable list.
 */
namespace WelriVio.UI.Lists
{
    public interface ISortableListData
    {
        ListSortOptions SortOptions { get; }
    }
}
