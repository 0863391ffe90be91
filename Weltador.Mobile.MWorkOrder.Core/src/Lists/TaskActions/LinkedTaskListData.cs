/*
 * Builds the list of tasks linked to one task. LoadDataAsync looks up the task to get its
 * MobileTaskId, keeps that id and the sequence number as strings, and asks the base list to
 * update. OnUpdateAsync reads those two fields, fetches the linked tasks for the current user,
 * resolves their equipment objects and swaps the finished summaries into Items in one step.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions
{
    public class LinkedTaskListData : ListData<LinkedTaskSummary>
    {
        private readonly IDataHandler _dataHandler;

        private readonly IUser _userInfo;

        private string _taskSourceId;

        private string _taskSeq;

        public LinkedTaskListData(IDataHandler dataHandler, IUiController uiController, IUser userInfo,
            IEventAggregator eventAggregator) : base(uiController, eventAggregator)
        {
            _dataHandler = dataHandler;
            _userInfo = userInfo;
        }

        public async Task LoadDataAsync(long taskSeq)
        {
            _taskSourceId = (await  _dataHandler.GetTaskAsync(taskSeq)).MobileTaskId;
            _taskSeq = taskSeq.ToString();
            await UpdateAsync();
        }

        protected override async Task OnUpdateAsync()
        {
            // _taskSeq is set from a long on every load, so this only skips updates that run
            // before LoadDataAsync has been called.
            if (_taskSourceId == null && _taskSeq == null)
                return;

            var linkedTasks = await _dataHandler.GetLinkedTasks(_taskSourceId, _taskSeq, _userInfo.UserId);
            var summaryItems = new List<LinkedTaskSummary>();
            foreach (var task in linkedTasks)
            {
                // Each linked task costs one awaited lookup for its reported object, done one task
                // after another.
                var reportedObject = await _dataHandler.GetEquipmentObjectFromRowKeyAsync(task.JtTask.ReportedObjConnRowkey);

                // A null or empty actual row key gives a null actual object instead of a lookup.
                var actualObjConnRowkey = !string.IsNullOrEmpty(task.JtTask.ActualObjConnRowkey)
                    ? await _dataHandler.GetEquipmentObjectFromRowKeyAsync(task.JtTask.ActualObjConnRowkey)
                    : null;


                summaryItems.Add(new LinkedTaskSummary(task.JtTask, task.MobileWorkOrder, task.ActiveWorkOrder,
                    reportedObject, actualObjConnRowkey));
            }


            // Summaries are built in a local list first, so Items is cleared and refilled only
            // after every lookup has finished.
            using (Items.DeferRefresh())
            {
                Items.Clear();
                foreach (var summaryItem in summaryItems)
                {
                    Items.Add(summaryItem);
                }
            }
        }
    }
}
