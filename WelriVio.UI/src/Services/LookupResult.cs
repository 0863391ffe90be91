using WelriVio.Utility;
using System;

namespace WelriVio.UI.Services
{
    /// <summary>
    /// Outcome of a lookup: canceled, unknown text, or an item. The item may be the default value.
    /// </summary>
    public class LookupResult<T>
    {
        /// <summary>
        /// Gets whether or not the user canceled the operation.
        /// </summary>
        public bool Canceled { get; private set; }

        /// <summary>
        /// Gets whether or not the user specified an unknown item.
        /// </summary>
        public bool IsUnknown { get; private set; }

        /// <summary>
        /// Gets the item.
        /// </summary>
        public T Item { get; private set; }

        /// <summary>
        /// Gets the unknown item.
        /// </summary>
        public string UnknownItem { get; private set; }

        /// <summary>
        /// Gets the selected filter.
        /// </summary>
        public LookupFilter<T> SelectedFilter { get; private set; }

        /// <summary>
        /// Private, so instances come only from the factories and Map, and both flags are never set
        /// together.
        /// </summary>
        private LookupResult(bool canceled, bool isUnknown, T item, string unknownItem, LookupFilter<T> selectedFilter)
        {
            Canceled = canceled;
            IsUnknown = isUnknown;
            Item = item;
            UnknownItem = unknownItem;
            SelectedFilter = selectedFilter;
        }

        /// <summary>
        /// The mapped result never carries SelectedFilter, because a filter over T cannot be used
        /// as one over M.
        /// </summary>
        public LookupResult<M> Map<M>(Func<T, M> mapFunc)
        {
            if (Canceled)
                return LookupResult<M>.CreateCanceled();
            if (IsUnknown)
                return LookupResult<M>.CreateUnknown(UnknownItem);
            // A null item skips mapFunc and maps to default(M). For a value-type T this test is
            // never true.
            if (Item == null)
                return new LookupResult<M>(false, false, default, null, null);
            return new LookupResult<M>(false, false, mapFunc(Item), null, null);
        }

        /// <summary>
        /// Creates a <see cref="LookupResult{T}"/> that indicates the user canceled.
        /// </summary>
        public static LookupResult<T> CreateCanceled()
        {
            return new LookupResult<T>(true, false, default, null, null);
        }

        /// <summary>
        /// Creates a <see cref="LookupResult{T}"/> that indicates an unknown item.
        /// </summary>
        /// <param name="unknownItem">The item the user entered.</param>
        public static LookupResult<T> CreateUnknown(string unknownItem)
        {
            return new LookupResult<T>(false, true, default, unknownItem, null);
        }

        public static LookupResult<T> Create(T item)
        {
            return Create(item, null);
        }

        public static LookupResult<T> Create(T item, LookupFilter<T> selectedFilter)
        {
            return new LookupResult<T>(false, false, item, null, selectedFilter);
        }
    }
}
