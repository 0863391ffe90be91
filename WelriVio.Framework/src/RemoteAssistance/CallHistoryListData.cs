/*
 * Loads the remote-assistance call log from the online data handler page by page, newest first,
 * and fills the list with CallHistoryItem objects. The entity set is resolved once, in the
 * constructor. Each refresh runs when the list becomes active. It builds a new query, clears the
 * items, and keeps requesting pages, using the count already loaded as the skip offset. It stops
 * when a page comes back empty, a request fails, or a result has null Records.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Online;
using WelriVio.Database;
using WelriVio.Framework.UI.Lists;
using WelriVio.Localization;
using WelriVio.Metadata;
using WelriVio.UI.Services;
using WelriVio.Utility;

namespace WelriVio.Framework.RemoteAssistance
{
    public class CallHistoryListData : ListData<CallHistoryItem>
    {
        private const string ActiveRemoteAssistanceCallLogQueryName = "RecentCallLogs";

        private readonly IOnlineDataHandler _onlineDataHandler;
        private readonly IDialogService _dialogService;
        private readonly IToastService _toastService;
        private readonly EntityDataSource _dataSource;

        private EntityQuery _query;

        public CallHistoryListData(IMetadata metadata, IOnlineDataHandler onlineDataHandler, IDialogService dialogService, IToastService toastService) : base(null)
        {
            _onlineDataHandler = onlineDataHandler;
            _dialogService = dialogService;
            _toastService = toastService;
            // The projection is the first one that exposes the IsUserActive function, and the call
            // log entity set is looked up inside it.
            var projectionName = metadata.GetFirstProjectionWithFunction("IsUserActive");

            _dataSource = EntityDataSource.FromEntitySet(metadata, projectionName, ActiveRemoteAssistanceCallLogQueryName);
        }

        protected override async Task OnUpdateAsync()
        {
            // A new query is built on every refresh, so a Skip offset left over from the previous
            // run does not carry into this one. If the data source is null, the method shows an
            // error toast and does not query.
            _query = _dataSource != null ? new EntityQuery(_dataSource) : null;

            if (_query == null)
            {
                _toastService.Show(ToastType.Error, Strings.CouldNotLoadCallHistory);
                return;
            }

            _query.AddSort("Timestamp", ESortOrder.Descending);

            // Clearing before the loop keeps Items.Count equal to the number of records fetched in
            // this refresh, which the Skip offset below depends on.
            Items.Clear();

            // Stops on an empty page, a failed request, or a result with null Records.
            while (true)
            {
                try
                {
                    var result = await _onlineDataHandler.GetRecordsAsync(_query, default);

                    // Deferring the refresh batches the adds, so bound views update once per page
                    // instead of once per record.
                    using (Items.DeferRefresh())
                    {
                        if (result.Records != null)
                        {
                            foreach (var record in result.Records)
                            {
                                // Each column is passed as its string form, or as null when the
                                // column value is null, and CallHistoryItem parses it back to a
                                // typed value.
                                var callHistoryItem = new CallHistoryItem(
                                    record.Row["LogId"]?.ToString(), 
                                    record.Row["EventId"]?.ToString(),
                                    record.Row["ActiveGroupUserCount"]?.ToString(),
                                    record.Row["FromFndUserId"]?.ToString(), 
                                    record.Row["FromFndUserName"]?.ToString(),
                                    record.Row["ReceiverUserId"]?.ToString(),
                                    record.Row["ReceiverName"]?.ToString(),
                                    record.Row["ToGroupName"]?.ToString(),
                                    record.Row["ToFndUserName"]?.ToString(), 
                                    record.Row["EventTypeDb"]?.ToString(), 
                                    record.Row["DeclinedReasonCodeDb"]?.ToString(),
                                    record.Row["CallTypeDb"]?.ToString(), 
                                    record.Row["CallStatus"]?.ToString(),
                                    record.Row["Timestamp"]?.ToString());

                                Items.Add(callHistoryItem);
                            }

                            // The empty check comes after the adds, so any page that has records
                            // is added and then followed by another request.
                            if (!result.Records.Any())
                            {
                                break /*while*/;
                            }
                        }
                        else
                        {
                            break /*while*/;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Items added from earlier pages stay in the list after the alert.
                    await _dialogService.Alert(Strings.RemoteAssistance, e.Message);
                    break;
                }

                // Skip becomes the running total of loaded items. For example, if the first two
                // pages each return 50 records, the third request skips 100.
                _query.Skip = Items?.Count;
            }
        }

        /// <summary>
        /// Reloads the whole history every time the list becomes active. Because the method is
        /// async void, its caller does not wait for the load to finish.
        /// </summary>
        protected override async void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsActive)
            {
                await UpdateAsync();
            }
        }
    }
}
