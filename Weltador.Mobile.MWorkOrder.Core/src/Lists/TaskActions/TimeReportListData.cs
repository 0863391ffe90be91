using System;
using System.Collections.Generic;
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
    /// Holds the data of time reports related to a mobile work order retrieved from the specified <see cref="IDataHandler"/>.
    /// It also has the capability to sort the list, refresh it and summary modifications can be performed through
    /// this class.
    /// </summary>
    public class TimeReportListData : ListData<TimeReportSummary>
    {
        #region Fields

        private readonly IDataHandler _data;
        private long? _mobileWorkOrderSeq;

        #endregion

        #region Properties
        //==============================================================

        /// <summary>
        /// Gets/sets the data of the current edit form (if any).
        /// </summary>
        public TimeReportFormData RelatedFormData { get; set; }
        
        #endregion 

        #region Constructors
        //==============================================================

        public TimeReportListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator)
            : base(uiController, eventAggregator)
        {
            _data = data;
        }

        #endregion

        #region Update members
        //==============================================================

        /// <summary>
        /// Loads the data belonging to the specified mobile work order.
        /// </summary>
        public Task LoadAsync(long? mobileWorkOrderSeq)
        {
            _mobileWorkOrderSeq = mobileWorkOrderSeq;
            return UpdateAsync();
        }

        /// <summary>
        /// Same selection rule as the other lists: the form's clocking row first, then the current
        /// selection.
        /// </summary>
        protected override async Task OnUpdateAsync()
        {
            // Get the current selected row ID, this will be used to retain the selection over refreshes.
            long? previousRowId = null;
            if (RelatedFormData != null && RelatedFormData.TaskClocking != null)
                previousRowId = RelatedFormData.TaskClocking.RowId;
            else if (SelectedItem != null)
                previousRowId = SelectedItem.TaskClocking.RowId;

            if (_mobileWorkOrderSeq.HasValue)
            {
                var rows = await _data.GetTaskClockingsAsync(_mobileWorkOrderSeq.Value);
                TimeReportSummary itemToSelect = null;

                // Add all summaries
                using (Items.DeferRefresh())
                {
                    Items.Clear();
                    foreach (var row in rows)
                    {
                        var summary = TimeReportSummary.FromTaskTimeReport(row);
                        // Rows the factory turns into null are skipped, so they can neither appear
                        // nor be reselected.
                        if (summary != null)
                        {
                            Items.Add(summary);

                            if (row.TaskClocking.RowId == previousRowId)
                                itemToSelect = summary;
                        }
                    }
                }
                // Ends up null when the previously selected clocking is gone, which clears the
                // selection.
                SelectedItem = itemToSelect;
            }
            else
            {
                Items.Clear();
            }
        }

        protected override async void OnDataChanged(DataChangedEventArgs args)
        {
            base.OnDataChanged(args);

            // Update the list when necessary.
            if (args.ChangeSet.HasChanges<MobileTaskClockingRow>())
            {
                await UpdateAsync();
            }
        }

        #endregion

        #region Compare members
        //==============================================================

        protected override int OnSortItem(TimeReportSummary x, TimeReportSummary y)
        {
            // Default comparer ranks a null CreatedDate before any date, so undated clockings sort
            // first.
            int createdDateDifference = Comparer<DateTime?>.Default.Compare(x.TaskClocking.CreatedDate,
                y.TaskClocking.CreatedDate);
            if (createdDateDifference != 0)
                return createdDateDifference;
            // Equal or both-null dates fall back to ClockingSeq, keeping the order stable for
            // same-time entries.
            return Comparer<double>.Default.Compare(x.TaskClocking.ClockingSeq, y.TaskClocking.ClockingSeq);
        }

        #endregion
    }
}
