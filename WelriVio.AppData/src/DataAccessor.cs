/*
 * Base for data-access classes that run work against a freshly created data context of type T on a
 * background task. All three WithDataContextAsync overloads funnel into the Func<T, K> one, which
 * times the call and logs it under the caller's member name. CloneRow copies a row through the
 * meta model. FireDataChangeEvent publishes changed rows to a Prism event aggregator off the
 * calling thread.
 */
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace WelriVio.AppData
{
    public class DataAccessor<T> where T : FwDataContext
    {
        private readonly IDataContextProvider _db;
        private readonly ILogger _logger;
        private readonly IPerfLogger _perfLogger;
        private readonly string _name;
        private readonly TaskFactory _taskFactory;

        public DataAccessor(IDataContextProvider db, ILogger logger, IPerfLogger perfLogger)
        {
            // Only the context provider is required; the timing log skips whichever logger is
            // null.
            if (db == null)
				throw new ArgumentNullException(nameof(db));

			_db = db;
            _logger = logger;
            _perfLogger = perfLogger;
            _name = this.GetType().Name;
            _taskFactory = Task.Factory;
        }

        protected Task WithDataContextAsync(
            Action<T> action,
            [CallerMemberName] string callerName = null)
        {
            // The action is wrapped to return a dummy true so the generic overload can run it; the
            // returned Task exposes no value to the caller.
            return WithDataContextAsync(
                ctx => { action(ctx); return true; },
                callerName);
        }

        protected Task<K> WithDataContextAsync<K>(
            Func<T, Task<K>> action,
            [CallerMemberName] string callerName = null)
        {
            // The inner task is waited on synchronously inside the background task, so the worker
            // thread stays occupied until it finishes.
            return WithDataContextAsync(ctx => action(ctx).GetAwaiter().GetResult(), callerName);
        }

        protected Task<K> WithDataContextAsync<K>(
            Func<T, K> action,
            [CallerMemberName] string callerName = null)
        {
            return _taskFactory.StartNew(() =>
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                // Each call creates its own context; none is shared between calls.
                T dbContext = (T)_db.CreateDataContext();
                K result = action(dbContext);

                // The result must already be materialized before it is returned. A lazy query is
                // rejected only after the action has run, and the task then faults with
                // InvalidOperationException.
                if (result is IQueryable)
                    throw new InvalidOperationException("WithDataContextAsync action must not return an IQueryable. (Use .ToArray)");

                sw.Stop();
                // CallerMemberName fills callerName unless a caller passes null explicitly, which
                // turns off both logs. If the action throws, nothing is logged and the task
                // faults.
                if (callerName != null)
                {
                    if (_perfLogger != null)
                        _perfLogger.Log(_name, callerName, (int)sw.ElapsedMilliseconds);
                    if (_logger != null)
                        _logger.Trace("{0}: {1} {2}ms", _name, callerName, ((int)sw.ElapsedMilliseconds).ToString());
                }
                return result;
            });
        }

        protected TRow CloneRow<TRow>(TRow row, bool clearRowId = true) where TRow : RemoteRow
        {
            IMetaModel metaModel = _db.GetMetaModel();

            RemoteRow sourceRow = row;
            TRow cloneRow = (TRow)(sourceRow == null ? metaModel.GetTable(row.GetType()) : metaModel.GetTable(sourceRow.TableName)).CloneRow(row);
            cloneRow.EntitySetName = row.EntitySetName;

            if (clearRowId)
            {
                // RowId is reset through reflection and the object identity fields are cleared, so
                // the clone no longer carries the source row's id, version or key.
                typeof(RowBase).GetRuntimeProperty("RowId").SetValue(cloneRow, 0);

                RemoteRow remoteRow = cloneRow;
                if(remoteRow != null)
                {
                    remoteRow.ObjId = null;
                    remoteRow.ObjVersion = null;
                    remoteRow.ObjKey = null;
                }
            }

            return cloneRow;
        }

        protected void FireDataChangeEvent(IEventAggregator eventAggregator, RowBase row, string cause = "User")
        {
            // A missing aggregator makes the call a no-op, even before the row is checked.
            if (eventAggregator == null)
                return;

            if (row == null)
                throw new ArgumentNullException(nameof(row));

            FireDataChangeEvent(eventAggregator, new RowBase[] { row }, cause);
        }

        protected void FireDataChangeEvent(IEventAggregator eventAggregator, IReadOnlyList<RowBase> rows, string cause = "User")
        {
            if (eventAggregator == null)
                return;

            if (rows == null)
                throw new ArgumentNullException(nameof(rows));

            // An empty list publishes nothing. Publishing runs on the thread pool, and any
            // exception it raises is logged as expected rather than reaching the caller.
            if (rows.Count > 0)
            {
                IMetaModel metaModel = _db.GetMetaModel();

                // Make sure DataChangedEventArgs is created before we clear info...
                DataChangedEventArgs args = DataChangedEventArgs.FromRows(metaModel, rows, cause);

                Task.Run(
                    () => {
                        try
                        {
                            eventAggregator.GetEvent<DataChangedEvent>().Publish(args);
                        }
                        catch (Exception e)
                        {
                            _logger.HandleException(ExceptionType.Expected, e);
                        }
                    });
            }

        }
    }
}
