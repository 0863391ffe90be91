/*
 * Stages row changes in one shared data context and submits them as a batch. Attach and
 * DeleteOnSubmit create that context on first use and record each touched row in a set. Both
 * submit methods run on a thread-pool thread: they submit the context, take the row set and
 * replace it with a new one, ask the sync controller for a sync, and publish a DataChangedEvent
 * with the User cause. ForgetChanges drops the staged context and rows. Every access to the
 * context and the row set happens under one lock.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using Unity;
using Prism.Events;

using WelriVio.Data;
using WelriVio.AppData;
using WelriVio.Utility;

namespace WelriVio.Framework.Data
{
    public class UpdateHandler : IUpdateHandler
    {
        private readonly IDataContextProvider _db;
        private readonly ILogger _logger;
        private readonly ISyncController _syncController;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// A null value means nothing is staged. The context is created on the first Attach or
        /// DeleteOnSubmit and cleared after a successful submit or by ForgetChanges.
        /// </summary>
        private DataContext _transitionDataContext;
        private object _transitionLock = new object();
        /// <summary>
        /// Holds the rows touched since the last submit. Being a set, a row added twice, under its
        /// equality, is stored only once.
        /// </summary>
        private HashSet<RowBase> _attachedRows = new HashSet<RowBase>();

        /// <summary>
        /// Unity may pass null for the logger, sync controller and event aggregator, and every use
        /// of them is null-checked.
        /// </summary>
        public UpdateHandler(IDataContextProvider db, [OptionalDependency] ILogger logger, [OptionalDependency] ISyncController syncController, [OptionalDependency] IEventAggregator eventAggregator)
        {
            _db = db;
            _logger = logger;
            _syncController = syncController;
            _eventAggregator = eventAggregator;
        }

        public void Attach<T>(T row) where T : RowBase
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            lock (_transitionLock)
            {
                if (_transitionDataContext == null)
                {
                    _transitionDataContext = _db.CreateDataContext();
                }

                // A RowId of zero or less is treated as a new row and inserted. A positive id is
                // attached as an existing row. For example, RowId 0 leads to InsertOnSubmit and
                // RowId 42 leads to Attach.
                if (row.RowId <= 0)
                {
                    _transitionDataContext.GetTable<T>().InsertOnSubmit(row);
                }
                else
                {
                    _transitionDataContext.GetTable<T>().Attach(row);
                }
                _attachedRows.Add(row);
            }
        }

        public async Task SubmitChangesAsync()
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                HashSet<RowBase> rows;

                // Holding the lock across the submit and the set swap means a concurrent Attach
                // waits, then starts a fresh context and set for the next batch.
                lock (_transitionLock)
                {
                    if (_transitionDataContext != null)
                    {
                        // If SubmitChanges throws, the context and row set stay staged and the
                        // exception surfaces through the awaited task.
                        _transitionDataContext.SubmitChanges();
                        _transitionDataContext = null;
                    }

                    // The old set goes to the event as is. Later Attach calls fill the new set.
                    rows = _attachedRows;
                    _attachedRows = new HashSet<RowBase>();
                }

                // A sync is requested even when nothing was staged.
                if (_syncController != null)
                {
                    _syncController.RequestSync();
                }

                this.FireDataChangeEvent(rows);
            });
        }

        /// <summary>
        /// Same sequence as SubmitChangesAsync, except the context is submitted with
        /// SubmitChangesLocally. A sync is still requested afterwards.
        /// </summary>
        public async Task SubmitChangesAsyncLocally()
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                HashSet<RowBase> rows;

                lock (_transitionLock)
                {
                    if (_transitionDataContext != null)
                    {
                        _transitionDataContext.SubmitChangesLocally();
                        _transitionDataContext = null;
                    }

                    rows = _attachedRows;
                    _attachedRows = new HashSet<RowBase>();
                }

                if (_syncController != null)
                {
                    _syncController.RequestSync();
                }

                this.FireDataChangeEvent(rows);
            });
        }

        private void FireDataChangeEvent(HashSet<RowBase> rows)
        {
            // Nothing is published when there is no aggregator or the batch is empty.
            if (_eventAggregator != null && rows.Any())
            {
                // The meta model is read on the submitting thread.
                var metaModel = _db.GetMetaModel();

                // The event is built and published on a separate task that is not awaited, so the
                // submit can complete before subscribers run. Exceptions there are only logged,
                // never rethrown.
                Task.Run(() =>
                {
                    try
                    {
                        var args = DataChangedEventArgs.FromRows(metaModel, rows, DataChangedCauses.User);
                        _eventAggregator.GetEvent<DataChangedEvent>().Publish(args);
                    }
                    catch (Exception ex)
                    {
                        if (_logger != null)
                        {
                            _logger.HandleException(WelriVio.Utility.ExceptionType.Exception, ex);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Dropping the reference discards the staged changes without submitting them, and the
        /// current row set is emptied in place.
        /// </summary>
        public void ForgetChanges()
        {
            lock (_transitionLock)
            {
                _transitionDataContext = null;
                _attachedRows.Clear();
            }
        }

        public void DeleteOnSubmit<T>(T row) where T : WelriVio.Data.RowBase
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            // Only a RowId of exactly 0 is rejected here.
            if (row.RowId == 0)
            {
                throw new ArgumentException("Row does not exist in the database.", "row");
            }

            lock (_transitionLock)
            {
                if (_transitionDataContext == null)
                {
                    _transitionDataContext = _db.CreateDataContext();
                }

                _transitionDataContext.GetTable<T>().DeleteOnSubmit(row);
                // Deleted rows go into the set too, so the change event reports them.
                _attachedRows.Add(row);
            }
        }

        public void Detach<T>(T row) where T : WelriVio.Data.RowBase
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            lock (_transitionLock)
            {
                // When no context exists yet, only the set entry is removed.
                if (_transitionDataContext != null)
                {
                    _transitionDataContext.GetTable<T>().Detach(row);
                }
                _attachedRows.Remove(row);
            }
        }

        /// <summary>
        /// The new handler shares the same dependencies but has its own context, lock and row set,
        /// so its batches are staged and submitted independently of this one.
        /// </summary>
        public IUpdateHandler CreateUpdateHandler()
        {
            return new UpdateHandler(_db, _logger, _syncController, _eventAggregator);
        }
    }
}
