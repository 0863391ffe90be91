using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Data;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions
{
    /// <summary>
    /// Holds the data of returns related to a task retrieved from the specified <see cref="IDataHandler"/>.
    /// It also has the capability to sort the list, refresh it and summary modifications can be performed through
    /// this class.
    /// </summary>
    public class TaskReturnListData : ListData<ReturnSummary>
    {
        #region Fields

        private readonly IDataHandler _data;
        private long? _taskSeq;

        #endregion

        #region Properties
        //==============================================================

        /// <summary>
        /// Gets/sets the data of the current edit form (if any).
        /// </summary>
        public TaskReturnFormData RelatedFormData { get; set; }
        
        #endregion 

        #region Constructors
        //==============================================================

        public TaskReturnListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator)
            : base(uiController, eventAggregator)
        {
            _data = data;
        }

        #endregion

        #region Update members
        //==============================================================

        /// <summary>
        /// Loads the data belonging to the specified task.
        /// </summary>
        public Task LoadAsync(long? taskSeq)
        {
            _taskSeq = taskSeq;
            return UpdateAsync();
        }

        /// <summary>
        /// The open edit form's row wins over the list selection, so the row being edited stays
        /// selected after a reload; if no row matches, the selection is cleared.
        /// </summary>
        protected override async Task OnUpdateAsync()
        {
            // Get the current selected row ID, this will be used to retain the selection over refreshes.
            long? previousRowId = null;
            if (RelatedFormData != null && RelatedFormData.Return != null)
                previousRowId = RelatedFormData.Return.RowId;
            else if (SelectedItem != null)
                previousRowId = SelectedItem.Return.RowId;

            // With no task loaded the list is emptied and the selection is left untouched.
            if (_taskSeq.HasValue)
            {
                var rows = await _data.GetWorkOrderReturnsAsync(_taskSeq.Value);
                ReturnSummary itemToSelect = null;

                // Add all summaries
                using (Items.DeferRefresh())
                {
                    // Clearing and refilling inside DeferRefresh raises one view refresh instead
                    // of one per added item.
                    Items.Clear();
                    foreach (var row in rows)
                    {
                        var summary = new ReturnSummary(row.Return, row.Part);
                        Items.Add(summary);

                        if (row.Return.RowId == previousRowId)
                            itemToSelect = summary;
                    }
                }
                // Set after the deferred block ends, so the selected item is already present in
                // the refreshed view.
                SelectedItem = itemToSelect;
            }
            else
            {
                Items.Clear();
            }
        }

        /// <summary>
        /// Base handling runs first; the reload is awaited inside an async void handler, so
        /// exceptions from it are not observed by the caller.
        /// </summary>
        protected override async void OnDataChanged(DataChangedEventArgs args)
        {
            base.OnDataChanged(args);

            // Update the list when necessary.
            if (args.ChangeSet.HasChanges<MobileWorkOrderReturnsRow>())
            {
                await UpdateAsync();
            }
        }

        #endregion

        #region Compare members
        //==============================================================

        protected override int OnSortItem(ReturnSummary x, ReturnSummary y)
        {
            // Returns are ordered by ascending line number.
            return x.Return.LineNo.CompareTo(y.Return.LineNo);
        }

        #endregion
    }
}
