/*
 * Holds one batch of loaded items with completion and cancellation flags, plus two shared
 * cancelled results. The offline one is told apart from the cancelled one only by reference
 * identity.
 */
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.UI.Data
{
    public class DataLoadResult<T> : IDataLoadResult<T>
    {
        public DataLoadResult(IEnumerable<T> items, bool isComplete)
        {
            // ToArray reads the sequence once, so any lazy input runs here; null items give an
            // empty list.
            var aItems = items?.ToArray() ?? new T[0];
            Items = aItems;
            IsComplete = isComplete;
        }

        public IReadOnlyList<T> Items { get; private set; }

        public bool IsComplete { get; private set; }

        public bool IsCancelled { get; private set; }

        public bool IsOffline => this == Offline;
        
        public static readonly DataLoadResult<T> Cancelled = new DataLoadResult<T>(null, true) { IsCancelled = true };

        public static readonly DataLoadResult<T> Offline = new DataLoadResult<T>(null, true) { IsCancelled = true };
    }
}
