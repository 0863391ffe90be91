/*
 * Wraps a typed or an untyped loader so that every batch it reads is converted item by item, while
 * starting, status and disposal go straight to the wrapped loader. Each read awaits the parent and
 * keeps cancelled and offline results as this item type's shared instances. Otherwise it builds a
 * new result with the same completion flag.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace WelriVio.UI.Data
{
    internal sealed class MappedDataLoader<T, M> : IDataLoader<M>
    {
        public MappedDataLoader(IDataLoader<T> parent, Func<T, M> map)
        {
            _parent = parent;
            _map = map;
        }

        public void Begin(CancellationToken cancelToken)
        {
            _parent.Begin(cancelToken);
        }

        public async Task<IDataLoadResult<M>> ReadAsync(int minimumItems)
        {
            var result = await _parent.ReadAsync(minimumItems).ConfigureAwait(false);
            // The shared results for M are returned rather than new ones, because IsOffline
            // compares by reference and a fresh result would lose the offline mark.
            if (result.IsCancelled)
            {
                if (result.IsOffline)
                    return DataLoadResult<M>.Offline;
                return DataLoadResult<M>.Cancelled;
            }

            // The DataLoadResult constructor copies the sequence to an array, so the map runs once
            // per item here, not each time Items is enumerated.
            return new DataLoadResult<M>(result.Items.Select(x => _map(x)), result.IsComplete);
        }

        async Task<IDataLoadResult<object>> IDataLoader.ReadAsync(int minimumItems) => MappedDataLoader<M>.AsObjectResult(await ReadAsync(minimumItems));

        public bool IsLoading => _parent.IsLoading;

        public bool Started => _parent.Started;

        public void Dispose()
        {
            // Disposing the wrapper disposes the parent as well, so the wrapper owns the parent's
            // lifetime.
            _parent.Dispose();
        }

        private readonly IDataLoader<T> _parent;
        private readonly Func<T, M> _map;
    }

    /// <summary>
    /// Variant for an untyped parent whose items arrive as object, so the map receives each item as
    /// object.
    /// </summary>
    internal sealed class MappedDataLoader<M> : IDataLoader<M>
    {
        public MappedDataLoader(IDataLoader parent, Func<object, M> map)
        {
            _parent = parent;
            _map = map;
        }

        public void Begin(CancellationToken cancelToken)
        {
            _parent.Begin(cancelToken);
        }

        public async Task<IDataLoadResult<M>> ReadAsync(int minimumItems)
        {
            var result = await _parent.ReadAsync(minimumItems).ConfigureAwait(false);
            if (result.IsCancelled)
            {
                if (result.IsOffline)
                    return DataLoadResult<M>.Offline;
                return DataLoadResult<M>.Cancelled;
            }

            return new DataLoadResult<M>(result.Items.Select(x => _map(x)), result.IsComplete);
        }

        async Task<IDataLoadResult<object>> IDataLoader.ReadAsync(int minimumItems) => AsObjectResult(await ReadAsync(minimumItems));

        /// <summary>
        /// A result of reference items is returned as it is; value items are boxed into a new
        /// result, and the shared cancelled and offline results map to their object twins.
        /// </summary>
        internal static IDataLoadResult<object> AsObjectResult(IDataLoadResult<M> result)
        {
            if (result is IDataLoadResult<object> same)
                return same;
            if (result.IsCancelled)
            {
                if (result.IsOffline)
                    return DataLoadResult<object>.Offline;
                return DataLoadResult<object>.Cancelled;
            }

            // Cast<object> boxes value items, so a result of the ints 1 and 2 becomes a new result
            // holding two boxed objects with the same completion flag.
            return new DataLoadResult<object>(result.Items.Cast<object>(), result.IsComplete);
        }

        public bool IsLoading => _parent.IsLoading;

        public bool Started => _parent.Started;

        public void Dispose()
        {
            _parent.Dispose();
        }

        private readonly IDataLoader _parent;
        private readonly Func<object, M> _map;
    }
}
