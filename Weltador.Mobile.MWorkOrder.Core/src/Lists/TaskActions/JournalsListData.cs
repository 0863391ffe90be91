/*
 * Loads the journal entries of one task and execution instance into a list of summaries and keeps
 * them newest first. LoadAsync stores both keys and starts the base UpdateAsync, which runs
 * OnUpdateAsync to fetch the rows and rebuild Items. Any data change that touches journal rows
 * runs the same update again. OnSortItem reverses the entry date comparison to produce the
 * newest-first order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Data;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using WelriVio.UI.Model;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions
{
    /// <summary>
    /// Handles the data of task journals retrieved from the specified <see cref="IDataHandler"/>.
    /// </summary>
    public class JournalsListData : ListData<Summaries.JournalSummary>
    {
        #region Fields

        private readonly IDataHandler _data;
        private readonly IUiMetaModel _uiModel;

        /// <summary>
        /// Set by LoadAsync and read by OnUpdateAsync as the query keys.
        /// </summary>
        private long? _eiSeq;
        private long? _taskSeq;

        #endregion

        #region Constructors
        //==============================================================

        public JournalsListData(IDataHandler data, IUiMetaModel uiModel, IUiController uiController,
            IEventAggregator eventAggregator)
            : base(uiController, eventAggregator)
        {
            _data = data;
            _uiModel = uiModel;
        }

        #endregion

        #region Update members
        //==============================================================

        /// <summary>
        /// Loads the data for the specified execution instance.
        /// </summary>
        public Task LoadAsync(long? taskSeq,long? eiSeq)
        {
            // Both keys are stored before UpdateAsync because OnUpdateAsync reads them rather than
            // taking parameters.
            _eiSeq = eiSeq;
            _taskSeq = taskSeq;
            return UpdateAsync();
        }

        protected override async Task OnUpdateAsync()
        {
            // Only the execution instance key decides whether to query. Without it, the list is
            // simply emptied.
            if (_eiSeq.HasValue)
            {
                var rows = await _data.GetWorkOrderJournalAsync(_taskSeq.Value, _eiSeq.Value);
                // Add all summaries
                using (Items.DeferRefresh())
                {
                    // Clearing and refilling inside the deferred-refresh scope lets the collection
                    // apply the whole rebuild at once when the scope ends.
                    Items.Clear();
                    foreach (var row in rows)
                    {
                        var summary = new Summaries.JournalSummary(_uiModel, row);
                        Items.Add(summary);
                    }
                }
            }
            else
            {
                Items.Clear();
            }
        }

        protected override async void OnDataChanged(DataChangedEventArgs args)
        {
            // The base handling runs first, and the reload below is added on top of it.
            base.OnDataChanged(args);

            // Update the list when necessary.
            if (args.ChangeSet.HasChanges<WorkOrderJournalRow>())
            {
                // Only changes to journal rows cause a reload. Other tables in the change set are
                // ignored.
                await UpdateAsync();
            }
        }

        #endregion

        #region Compare members
        //==============================================================

        protected override int OnSortItem(Summaries.JournalSummary x, Summaries.JournalSummary y)
        {
            // The default comparison is negated to sort in descending order. If x is later than y,
            // Compare returns a positive value, the negation makes it negative, and x comes first.
            // Null dates compare below any value, so they end up last.
            return -Comparer<DateTime?>.Default.Compare(x.Journal.EntryDate, y.Journal.EntryDate);
        }

        #endregion
    }
}
