/*
 * Adds loader helpers: a Begin that takes no cancellation, and Select overloads that wrap a
 * loader, or an awaited loader task, so each read's items pass through a mapping function.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace WelriVio.UI.Data
{
    public static class IDataLoaderExtensions
    {
        public static void Begin(this IDataLoader loader)
        {
            loader.Begin(CancellationToken.None);
        }

        public static IDataLoader<M> Select<T, M>(this IDataLoader<T> loader, Func<T, M> map)
        {
            // No items are read here; mapping happens on each later ReadAsync.
            return new MappedDataLoader<T, M>(loader, map);
        }

        public static IDataLoader<M> Select<M>(this IDataLoader loader, Func<object, M> map)
        {
            return new MappedDataLoader<M>(loader, map);
        }

        public static async Task<IDataLoader<M>> Select<T, M>(this Task<IDataLoader<T>> loaderTask, Func<T, M> map)
        {
            var loader = await loaderTask;
            return new MappedDataLoader<T, M>(loader, map);
        }
    }
}
