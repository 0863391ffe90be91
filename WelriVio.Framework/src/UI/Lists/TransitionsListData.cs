/*
 * Fills a list with the stored transition rows, ordered by row id, and keeps it current. The list
 * reloads when it becomes active, on data change events, and, while active, at each sync end the
 * sync service reports. Each reload reads the rows on a worker thread, then rebuilds the items.
 * Picking a failing item loads its full transition and passes it to the optional failed transition
 * handler; the list reloads when the handler returns true.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.Framework.Data;
using WelriVio.Services.Sync;
using WelriVio.Utility;
using Prism.Events;
using Unity;

namespace WelriVio.Framework.UI.Lists
{
    /// <summary>
    /// The offline transactions, in the order they were made. Selecting a failed one hands it to
    /// the failed transition handler, where it can be edited for resend; the list then reloads.
    /// </summary>
    public class TransitionsListData : ListData<TransitionItem>
    {
        private readonly IDataContextProvider _db;
        private readonly ILogger _logger;
        private readonly IFailedTransitionHandler _failedTransitionHandler;
        private readonly SyncService _syncService;
        private SynchronizationContext _context;

        public TransitionsListData(IDataContextProvider db, ILogger logger, [OptionalDependency] IFailedTransitionHandler failedTransitionHandler, [OptionalDependency] IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            _db = db;
            _logger = logger;
            _failedTransitionHandler = failedTransitionHandler;
            // The sync service is optional; when it is not resolved, the list reloads only on
            // activation, data changes and handled failures.
            Resolver.TryResolve(out _syncService);
        }

        protected override async Task OnUpdateAsync()
        {
            var metaModel = _db.GetMetaModel();
            // The rows are read on a worker thread so the query does not block the caller; the
            // items are rebuilt after the await.
            var rows = await Task.Run(() => _db.CreateDataContext().TransitionRows.OrderBy(x => x.RowId).ToArray());

            Items.Clear();
            foreach (var row in rows)
            {
                Items.Add(new TransitionItem(row, metaModel));
            }
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                _ = UpdateAsync();
            }
            // A send the server refuses changes no data that DataChangedEvent tells of, so the
            // list also reloads when a sync ends.
            if (_syncService != null)
            {
                if (IsActive)
                {
                    // The context captured at activation is where reloads from sync events are
                    // posted, since those events may arrive on another thread.
                    _context = SynchronizationContext.Current;
                    _syncService.SyncEvent += SyncService_SyncEvent;
                }
                else
                    _syncService.SyncEvent -= SyncService_SyncEvent;
            }
        }

        private void SyncService_SyncEvent(object sender, SyncEventArgs e)
        {
            if (e.EventType != SyncEventType.SyncEnded)
                return;
            // With no captured context, the reload starts on the thread that raised the sync
            // event.
            if (_context != null)
                _context.Post(_ => _ = UpdateAsync(), null);
            else
                _ = UpdateAsync();
        }

        protected override void OnDataChanged(DataChangedEventArgs args)
        {
            _ = UpdateAsync();
        }

        protected override async void OnSelectedItemChanged()
        {
            base.OnSelectedItemChanged();
            var item = SelectedItem;
            if (item == null || !item.IsFailing || _failedTransitionHandler == null)
            {
                return;
            }

            // The row id fetches the full transition; a null result leaves the list as it is.
            var transition = await TransitionData.FromTransitionRowId(_db, _logger, item.TransitionRow.RowId);
            if (transition != null && await _failedTransitionHandler.HandleFailedTransition(transition))
            {
                await UpdateAsync();
            }
        }
    }
}
