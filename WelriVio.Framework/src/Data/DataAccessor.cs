/*
 * Base class for data-access classes that run caller-supplied work against a freshly created data
 * context of type T, off the calling thread, and record how long each call took.
 * WithDataContextAsync queues the delegate on the default task factory. Stream wraps the same
 * steps in a task that is created but not started and hands it to a BackgroundDataLoader. Both
 * paths cast the provider's context to T, time the delegate, and pass the elapsed milliseconds,
 * the class name and the calling member name to the perf logger and the trace logger when those
 * are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using WelriVio.Data;
using WelriVio.UI.Data;
using WelriVio.Utility;

namespace WelriVio.Framework.Data
{
    /// <summary>
    /// T must match the type the provider actually creates, because the cast from CreateDataContext
    /// otherwise throws InvalidCastException inside the task.
    /// </summary>
    public class DataAccessor<T> where T : DataContext
    {
        private readonly IDataContextProvider _db;
        private readonly ILogger _logger;
        private readonly IPerfLogger _perfLogger;
        private readonly string _name;
        private readonly TaskFactory _taskFactory;

        public DataAccessor(IDataContextProvider db, ILogger logger, IPerfLogger perfLogger)
        {
            _db = db;
            _logger = logger;
            _perfLogger = perfLogger;
            // The runtime type's name is used, so a subclass logs under its own name.
            _name = GetType().Name;
            _taskFactory = Task.Factory;
        }

        /// <summary>
        /// Adapts a void action to the generic overload by returning a placeholder true, so the
        /// timing and logging code exists only once.
        /// </summary>
        protected Task WithDataContextAsync(Action<T> action, [CallerMemberName] string callerName = null)
        {
            return WithDataContextAsync(
                ctx =>
                {
                    action(ctx);
                    return true;
                },
                callerName);

        }

        /// <summary>
        /// The compiler fills callerName with the calling member's name, and that name labels the
        /// perf and trace entries.
        /// </summary>
        protected Task<K> WithDataContextAsync<K>(Func<T, K> action, [CallerMemberName] string callerName = null)
        {
            return _taskFactory.StartNew(() =>
            {
                var stopwatch = new System.Diagnostics.Stopwatch();
                stopwatch.Start();
                var ctx = (T)_db.CreateDataContext();
                K result = action(ctx);
                // Rejects a deferred query, which would run only when enumerated after this timed
                // call has returned. The delegate must materialize its results inside the call,
                // for example with ToArray.
                if (result is IQueryable)
                {
                    throw new InvalidOperationException("WithDataContextAsync action must not return an IQueryable. (Use .ToArray)");
                }
                stopwatch.Stop();
                if (_perfLogger != null)
                {
                    // The elapsed time is truncated to whole milliseconds, so a 12.9 ms call is
                    // logged as 12.
                    _perfLogger.Log(_name, callerName, (int)stopwatch.ElapsedMilliseconds);
                }
                if (_logger != null)
                {
                    _logger.Trace("{0}: {1} {2}ms", _name, callerName, ((int)stopwatch.ElapsedMilliseconds).ToString());
                }
                return result;
            });
        }

        /// <summary>
        /// This path has no IQueryable check. The stopwatch stops as soon as the delegate returns,
        /// so a lazily evaluated enumerable does its work after the timing and logging have
        /// happened.
        /// </summary>
        protected IDataLoader<K> Stream<K>(Func<T, IEnumerable<K>> action, [CallerMemberName] string callerName = null)
        {
            return new BackgroundDataLoader<K>(new Task<IEnumerable<K>>(() =>
            {
                var stopwatch = new System.Diagnostics.Stopwatch();
                stopwatch.Start();
                var ctx = (T)_db.CreateDataContext();
                IEnumerable<K> result = action(ctx);
                stopwatch.Stop();
                if (_perfLogger != null)
                {
                    _perfLogger.Log(_name, callerName, (int)stopwatch.ElapsedMilliseconds);
                }
                if (_logger != null)
                {
                    _logger.Trace("{0}: {1} {2}ms", _name, callerName, ((int)stopwatch.ElapsedMilliseconds).ToString());
                }
                return result;
            }));
        }
    }
}
