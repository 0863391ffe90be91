using System;

namespace WelriVio.Framework.UI.Lookups
{
    /// <summary>
    /// Exactly one of three outcomes: cancelled, unknown entry, or a picked item, which may be
    /// null.
    /// </summary>
    public class LookupResult<T>
    {
        /// <summary>
        /// Gets a flag indicating whether the lookup request was cancelled.
        /// </summary>
        public bool Canceled { get; private set; }

        /// <summary>
        /// Gets a flag indicating that the result came from the lookup's unknown item mechanism.
        /// </summary>
        public bool IsUnknown { get; private set; }

        /// <summary>
        /// Gets the lookup item. This can be <c>null</c> if the lookup request didn't specify any items.
        /// </summary>
        public T Item { get; private set; }

        /// <summary>
        /// Gets the unknown item identifier.  This is only set when <see cref="IsUnknown"/> is <c>true</c>.
        /// </summary>
        public string UnknownItem { get; private set; }

        /// <summary>
        /// Gets the <see cref="LookupFilter"/> that was selected for the current lookup items. This can be <c>null</c>.
        /// </summary>
        public LookupFilter<T> SelectedFilter { get; private set; }

        private LookupResult(bool canceled, bool isUnknown, T item, string unknownItem, LookupFilter<T> selectedFilter)
        {
            Canceled = canceled;
            IsUnknown = isUnknown;
            Item = item;
            UnknownItem = unknownItem;
            SelectedFilter = selectedFilter;
        }

        /// <summary>
        /// Keeps cancelled and unknown outcomes as they are without calling mapFunc; the selected
        /// filter is always dropped because it is typed to T.
        /// </summary>
        public LookupResult<M> Map<M>(Func<T, M> mapFunc)
        {
            if (Canceled)
            {
                return LookupResult<M>.CreateCanceled();
            }

            if (IsUnknown)
            {
                return LookupResult<M>.CreateUnknown(UnknownItem);
            }

            // A null item maps to default(M) without calling mapFunc, so mapFunc never receives
            // null.
            return Item == null ?
                new LookupResult<M>(false, false, default(M), null, null) :
                new LookupResult<M>(false, false, mapFunc(Item), null, null);
        }

        public static LookupResult<T> CreateCanceled()
        {
            return new LookupResult<T>(true, false, default(T), null, null);
        }

        public static LookupResult<T> CreateUnknown(string unknownItem)
        {
            return new LookupResult<T>(false, true, default(T), unknownItem, null);
        }

        public static LookupResult<T> Create(T item)
        {
            return Create(item, (LookupFilter<T>)null);
        }

        public static LookupResult<T> Create(T item, LookupFilter<T> selectedFilter)
        {
            return new LookupResult<T>(false, false, item, null, selectedFilter);
        }
    }
}
