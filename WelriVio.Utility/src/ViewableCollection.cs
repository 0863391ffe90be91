using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace WelriVio.Utility
{
    /// <summary>
    /// Represents an item in memory that is sortable and filterable, as well as maintaining revertability to the original list
    /// </summary>
    public class ViewableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// This is the property name ObservableCollection raises for indexer changes. It is
        /// suppressed while deferred and re-raised when the deferral ends.
        /// </summary>
        private const string ItemIndexerPropertyName = "Item[]";

        /// <summary>
        /// The comparer orders by Sort first and then by position in _allItems. It serves both
        /// binary inserts and Resort.
        /// </summary>
        private readonly InternalComparer _comparer;
        /// <summary>
        /// The master list in its original, unsorted order, holding every item including filtered
        /// ones.
        /// </summary>
        private readonly List<T> _allItems;
        /// <summary>
        /// Maps each item to its position in _allItems. Items are dictionary keys, so duplicate or
        /// null items are not supported.
        /// </summary>
        private readonly Dictionary<T, int> _indexes;
        private int _deferCount;
        /// <summary>
        /// While true, Add and Remove only change the visible list and leave _allItems and _indexes
        /// alone.
        /// </summary>
        private bool _refreshingFilter;

        private Predicate<T> _filter;
        private Comparison<T> _sort;

        /// <summary>
        /// Initializes a new instance of the ViewableCollection class
        /// </summary>
        public ViewableCollection() 
        {
            _comparer = new InternalComparer(this);
            _allItems = new List<T>();
            _indexes = new Dictionary<T, int>();
        }

        /// <summary>
        /// Inserts an item into the list at the specified index
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            // Put the item into the _all items collection if necessary
            if (!_refreshingFilter)
            {
                // The requested index is translated into a position in _allItems. The visible
                // position is recomputed below.
                index = InitialAdd(index, item);
            }

            // If this item shouldn't be visible, don't add it to the collection
            if(_filter != null && !_filter(item))
            {
                return;
            }

            // If we're ordered by sort, use binary search to determine the new index
            if (_sort != null || _filter != null)
            {
                // Whenever a filter or sort is active, the visible list stays ordered by the
                // comparer, so a binary search finds the slot.
                index = BinarySearch(this, item, _comparer);

                // If we didn't get a positive result, binary search will have returned a NOT value to indicate the index where we
                // should insert this new item. That's okay, just use the NOT value to get the index to insert this into
                if (index < 0)
                {
                    index = ~index;
                }
            }

            // If we're refreshing the filter, restore the item to the right location
            else if (_refreshingFilter)
            {
                // With no sort and no filter, the visible list mirrors _allItems, so the stored
                // master index is also the visible index.
                index = _indexes[item];
            }

            base.InsertItem(index, item);
        }

        /// <summary>
        /// Performs the initial add into the _allItems list and figures out where we should insert into
        /// </summary>
        private int InitialAdd(int requestedIndex, T item)
        {
            // If we're asking to add it at the very end of the collection, do so
            T foundAt;
            // Appending to the visible list appends to the master list. The requested index is
            // converted before insertion.
            if (requestedIndex >= this.Count)
            {
                // Because _allItems is never sorted, adding to the end of this collection doesn't require any reindexing.
                int index = _allItems.Count;
                _indexes[item] = index;
                _allItems.Add(item);
                return index;
            }

            // Try and insert into the existing _allItems list
           foundAt = this[requestedIndex];
           // The visible slot is mapped to the master position of the item currently there, so the
           // new item goes just before it in original order.
           requestedIndex = _indexes[foundAt];

            // Ok, now we have the requested index, store the information needed to restore it
            _indexes[item] = requestedIndex;
            _allItems.Insert(requestedIndex, item);

            // Since we inserted, we need to reindex following items
            ReindexItemsFromPosition(requestedIndex + 1);

            return requestedIndex;
        }

        /// <summary>
        /// Clears items from the list
        /// </summary>
        protected override void ClearItems()
        {
            _indexes.Clear();
            _allItems.Clear();
            base.ClearItems();
        }

        /// <summary>
        /// Removes the item at the specified visible index, keeping the master list in step when the caller has not already done so
        /// </summary>
        protected override void RemoveItem(int index)
        {
            T item = Items[index];
            int itemIndex;
            if (!_refreshingFilter && _indexes.TryGetValue(item, out itemIndex)
                && itemIndex < _allItems.Count && EqualityComparer<T>.Default.Equals(_allItems[itemIndex], item))
            {
                _allItems.RemoveAt(itemIndex);
                _indexes.Remove(item);
                ReindexItemsFromPosition(itemIndex);
            }

            base.RemoveItem(index);
        }

        /// <summary>
        /// Removes an item from the collection
        /// </summary>
        public new bool Remove(T item)
        {
            // We don't need to keep track of the index when refreshing the filter
            if (_refreshingFilter)
            {
                return base.Remove(item);
            }

            bool rResult = _allItems.Remove(item);
            if(rResult)
            {
                // This is done before reindexing so that the base removal does not depend on the
                // indexes.
                base.Remove(item);

                // If we can find this item in the indexes, the items in the all collection are out of date
                int index;
                if (_indexes.TryGetValue(item, out index))
                {
                    _indexes.Remove(item);
                    // Removing from _allItems shifts later items down by one, so their stored
                    // indexes from here on must be rewritten.
                    ReindexItemsFromPosition(index);
                }
            }
            return rResult;
        }

        /// <summary>
        /// Removes an item at the specified index from the collection
        /// </summary>
        public new void RemoveAt(int index)
        {
            // If we're refreshing the filter, just remove it from this item and return
            if (_refreshingFilter)
            {
                base.RemoveAt(index);
                return;
            }

            // The item has to be read before the base removal, while the visible index still
            // points at it.
            T item = this[index];
            int itemIndex;
            if (_allItems.Remove(item) && _indexes.TryGetValue(item, out itemIndex))
            {
                _indexes.Remove(item);
                ReindexItemsFromPosition(itemIndex);
            }

            base.RemoveAt(index);
        }

        /// <summary>
        /// Reindexes items from their position in the master collection (the items dictionary)
        /// </summary>
        /// <param name="startPosition"></param>
        private void ReindexItemsFromPosition(int startPosition)
        {
            for (int i = startPosition; i < _allItems.Count; i++)
            {
                _indexes[_allItems[i]] = i;
            }
        }

        /// <summary>
        /// Called when the collection has been changed
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Call the base only if we're not deferred
            if (_deferCount == 0)
            {
                base.OnCollectionChanged(e);
            }
        }

        /// <summary>
        /// Called when a property changes
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Ignore property change events if we're deferred and this is one of the deferred properties
            if(_deferCount == 0 || !IsDeferProperty(e.PropertyName))
            {
                base.OnPropertyChanged(e);
            }
        }

        /// <summary>
        /// Determines whether the given property name is a deferred property or not
        /// </summary>
        private static bool IsDeferProperty(string propertyName)
        {
            return propertyName == "Count" || propertyName == ItemIndexerPropertyName;
        }

        /// <summary>
        /// Gets all items, including those hidden by the filter
        /// </summary>
        public IEnumerable<T> GetEnumerableIncludingFiltered()
        {
            // Don't expose the original list directly
            return _allItems.ToArray();
        }

        /// <summary>
        /// Gets whether this collection has any filter
        /// </summary>
        public bool HasFilter
        {
            get { return _filter != null; }
        }

        /// <summary>
        /// Sets the filter for this view, or retrieves the filter for this view
        /// </summary>
        public Predicate<T> Filter
        {
            get { return _filter; }
            set
            {
                if (_filter != value)
                {
                    _filter = value;
                    RefreshFilter();
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(Filter)));
                }
            }
        }

        /// <summary>
        /// Refreshes the filter on the view
        /// </summary>
        public void RefreshFilter()
        {
            // We need to re-show any hidden items as well as hide any new ones
            try
            {
                _refreshingFilter = true;
                // This snapshot is taken before any change, so items removed below are not added
                // back by the second loop.
                var visibleSet = new HashSet<T>(Items);

                // Remove from the current collection
                if(_filter != null)
                {
                    foreach (var item in visibleSet)
                    {
                        if (!_filter(item))
                        {
                            // Remove goes through the branch that skips the master list, so hidden
                            // items are kept in _allItems.
                            Remove(item);
                        }
                    }
                }

                // Add to the current collection
                foreach (var item in _allItems)
                {
                    if (!visibleSet.Contains(item))
                    {
                        // Add goes through InsertItem, which filters again and places the item by
                        // comparer or stored index.
                        Add(item);
                    }
                }
            }
            finally
            {
                _refreshingFilter = false;
            }
        }

        /// <summary>
        /// Indicates whether or not this collection has any sorting applied
        /// </summary>
        public bool HasSort
        {
            get { return _sort != null; }
        }

        /// <summary>
        /// Gets or sets the comparison that defines the sort
        /// </summary>
        public Comparison<T> Sort
        {
            get { return _sort; }
            set
            {
                if(_sort != value)
                {
                    _sort = value;
                    RefreshSort();
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(Sort)));
                }
            }
        }

        /// <summary>
        /// Refreshes the sorting on this collection
        /// </summary>
        public void RefreshSort()
        {
            using (DeferRefresh())
            {
                Resort();
            }
        }

        /// <summary>
        /// Binary search over the list using the internal comparer
        /// </summary>
        private static int BinarySearch(IList<T> list, T value, InternalComparer comparer)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            if (comparer == null)
                throw new ArgumentNullException("comparer");

            int min = 0;
            int max = list.Count - 1;

            while (min <= max)
            {
                // Written this way so that min + max cannot overflow.
                int mid = min + ((max - min) / 2);
                int result = comparer.Compare(value, list[mid]);
                
                if (result < 0)
                    max = mid - 1;
                else if (result > 0)
                    min = mid + 1;
                else
                    return mid;
            }

            // The complement of the insertion point. It is always negative, even when the
            // insertion point is 0.
            return ~min;
        }

        /// <summary>
        /// Resorts this collection according to the comparison
        /// </summary>
        private void Resort()
        {
            // OrderBy is stable and works on a snapshot, so moving items during the loop does not
            // disturb the order being applied.
            T[] arrCopy = this.OrderBy(x => x, _comparer).ToArray();
            for (int i = 0; i < arrCopy.Length; i++)
            {
                // Each Move puts the i-th item in place. Earlier slots are already final, so the
                // item is always found at index i or later.
                Move(IndexOf(arrCopy[i]), i);
            }
        }

        /// <summary>
        /// Refreshes any filtering still being applied to this collection
        /// </summary>
        public void Refresh()
        {
            RefreshFilter();
        }

        /// <summary>
        /// Defer refresh notifications
        /// </summary>
        public IDisposable DeferRefresh()
        {
            // Deferrals nest, and notifications resume only when the outermost scope is disposed.
            _deferCount++;
            return new DeferRefreshScope(this);
        }

        /// <summary>
        /// Scoped lock around the deferral of refresh notifications, to ensure that the re-enable event occurs
        /// </summary>
        private class DeferRefreshScope : IDisposable
        {
            private ViewableCollection<T> _collection;
            public DeferRefreshScope(ViewableCollection<T> collection)
            {
                _collection = collection;
            }

            public void Dispose()
            {
                // A second Dispose does nothing because the collection reference is cleared after
                // the first.
                if (_collection != null)
                {
                    // Re-enable
                    _collection._deferCount--;
                    if (_collection._deferCount == 0)
                    {
                        // Notify listeners
                        _collection.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                        _collection.OnPropertyChanged(new PropertyChangedEventArgs(ItemIndexerPropertyName));
                        // A single Reset replaces the per-item notifications that were suppressed.
                        _collection.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    }
                    _collection = null;
                }
            }
        }

        /// <summary>
        /// Internal comparer. Allows us to do a quick search and insert using binary search
        /// </summary>
        private class InternalComparer : IComparer<T>
        {
            private readonly ViewableCollection<T> _parent;
            public InternalComparer(ViewableCollection<T> parent)
            {
                _parent = parent;
            }

            public int Compare(T x, T y)
            {
                // Apply sorts if we're sorting - sort always takes priority over index order
                if (_parent._sort != null)
                {
                    int sortresult = _parent._sort(x, y);
                    if(sortresult != 0)
                    {
                        return sortresult;
                    }
                }

                // Otherwise, go by their original position in the original full collection
                var xIndex = _parent._indexes[x];
                // The tie-break by master index keeps the order stable and total. Both items must
                // already be in _indexes, or a KeyNotFoundException is thrown.
                var yIndex = _parent._indexes[y];

                return xIndex.CompareTo(yIndex);
            }
        }
    }
}
