/*
 * Declares a disposable loader whose Begin takes a cancellation token and whose ReadAsync takes a
 * minimum item count. ReadAsync returns a result with read-only items and flags for complete,
 * cancelled and offline. The generic loader hides ReadAsync with a typed result, and out T makes
 * results covariant.
 */
namespace WelriVio.UI.Data
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IDataLoader : IDisposable
    {
        bool Started { get; }

        bool IsLoading { get; }

        void Begin(CancellationToken cancelToken);

        Task<IDataLoadResult<object>> ReadAsync(int minimumItems);
    }

    public interface IDataLoader<T> : IDataLoader, IDisposable
    {
        new Task<IDataLoadResult<T>> ReadAsync(int minimumItems);
    }

    public interface IDataLoadResult<out T>
    {
        IReadOnlyList<T> Items { get; }

        bool IsComplete { get; }

        bool IsCancelled { get; }

        bool IsOffline { get; }
    }
}
