/*
 * Serves an in-memory sequence as a loader that needs no start-up. The first read returns every
 * item as one complete result, and later reads return empty complete results.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace WelriVio.UI.Data
{
    public sealed class DataLoader<T> : IDataLoader<T>
    {
        public DataLoader(IEnumerable<T> data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            _data = data;
        }

        public void Begin(CancellationToken cancelToken)
        {
        }

        public Task<IDataLoadResult<T>> ReadAsync(int minimumItems)
        {
            if (_data == null)
                return Task.FromResult((IDataLoadResult<T>)new DataLoadResult<T>(null, isComplete: true));
            var result = new DataLoadResult<T>(_data, isComplete: true);
            // Dropping the reference sends the next read to the empty branch, so the items are
            // handed out only once whatever minimumItems is.
            _data = null;
            return Task.FromResult((IDataLoadResult<T>)result);
        }

        async Task<IDataLoadResult<object>> IDataLoader.ReadAsync(int minimumItems) => (IDataLoadResult<object>)(object)await ReadAsync(minimumItems);

        public bool IsLoading => false;

        public bool Started => true;

        public void Dispose()
        {
        }

        private IEnumerable<T> _data;
    }
}
