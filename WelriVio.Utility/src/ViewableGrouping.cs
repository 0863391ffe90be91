/*
 * Pairs a fixed key with a filterable, sortable collection so it can serve as a LINQ grouping.
 */
using System.Linq;

namespace WelriVio.Utility
{
    public class ViewableGrouping<TKey, TElement> : ViewableCollection<TElement>, IGrouping<TKey, TElement>
    {
        /// <summary>
        /// Read-only after construction, so filtering or sorting never changes the group's key.
        /// </summary>
        public TKey Key { get; }

        public ViewableGrouping(TKey key)
        {
            Key = key;
        }
    }
}
