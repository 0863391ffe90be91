/*
 * Holds the steps of one work task, with filters by step status and by equipment object, and keeps
 * an attached step form in line with the selected step. LoadAsync stores the key and updates.
 * OnUpdateAsync rebuilds Items, sets each summary's completion flag and measurement icon, and
 * reselects the previous row. Sync changes on step rows reload the list unless a toggle or a user
 * edit in the form asks to skip one reload. ToggleStepCompletionAsync flips a step between Done
 * and Notdone and submits it, and GetPreviousTaskStepListData moves the selection to a
 * neighbouring step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.Data;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using WelriVio.UI.Filters;
using Prism.Events;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions
{
    public class TaskStepsListData : ListData<TaskStepSummary>
    {
        private readonly IDataHandler _data;

        private readonly IAppNavigationService _navigationService;

        private readonly IUpdateHandler _updateHandler;

        private readonly IAppPermissions _permissions;

        private long? _taskSeq;

        /// <summary>
        /// Set while OnUpdateAsync is rebuilding the list; an update that starts meanwhile returns
        /// at once and is not repeated later.
        /// </summary>
        private bool _updatingList;

        private GeneratedFilterGroup<TaskStepSummary> _objectFilter;

        /// <summary>
        /// Blocks a nested call to GetPreviousTaskStepListData while it changes the selection.
        /// </summary>
        private bool _isLoadingNext;

        private WorkTask _wt;

        private bool _displayList;

        /// <summary>
        /// Set by ToggleStepCompletionAsync before it submits; the next Sync change of step rows is
        /// then skipped once and the flag cleared.
        /// </summary>
        private bool _preventForcedToggleReload;

        public TaskStepFormData RelatedFormData { get; set; }

        public WorkTaskKey WtKey { get; set; }

        public bool DisplayList
        {
            get { return _displayList; }
            set
            {
                // PropertyChanged is raised only when the value really changes.
                if (_displayList != value)
                {
                    _displayList = value;
                    OnPropertyChanged(() => DisplayList);
                }
            }
        }

        public TaskStepsListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator,
            IAppNavigationService navigationService, IUpdateHandler updateHandler, IAppPermissions permissions)
            : base(uiController, eventAggregator)
        {
            _data = data;
            _navigationService = navigationService;
            _updateHandler = updateHandler;
            _permissions = permissions;

            // Status filter: All has no predicate, while the other two match on the step's
            // Objstate.
            var filterGroup = new FilterGroup<TaskStepSummary>(" ");
            filterGroup.AddFilter(Resources.All, null);
            filterGroup.AddFilter(Resources.Done, x => x.TaskStep.Objstate == JtTaskStepStates.Done);
            filterGroup.AddFilter(Resources.NotDone, x => x.TaskStep.Objstate == JtTaskStepStates.Notdone);
            FilterManager.AddFilter(filterGroup);

            // Steps without an equipment object get a null key here even when ObjectId is set; the
            // entries show the object's MchName.
            _objectFilter = new GeneratedFilterGroup<TaskStepSummary>(Resources.Object,
                x => x.EquipmentObject == null ? null : x.TaskStep?.ObjectId, x => x.EquipmentObject?.MchName,
                Resources.All);
            FilterManager.AddFilter(_objectFilter);
        }

        public async Task LoadAsync(WorkTaskKey wtKey)
        {
            WtKey = wtKey;
            // A null key leaves _taskSeq null, so the update clears the list.
            _taskSeq = wtKey?.TaskSeq;
            await UpdateAsync();
        }

        protected override async Task OnUpdateAsync()
        {
            // The row to reselect is taken before the re-entry check; the form's step wins over
            // the list's selection.
            long? previousRowId = null;
            if (RelatedFormData != null && RelatedFormData.TaskStep != null)
            {
                previousRowId = RelatedFormData.TaskStep.RowId;
            }
            else if (SelectedItem != null)
            {
                previousRowId = SelectedItem.TaskStep.RowId;
            }
            
            if (_updatingList)
            {
                return;
            }

            _updatingList = true;
            try
            {
            
            TaskStepSummary reselect = null;
            if (_taskSeq.HasValue)
            {
                // Work task details are reloaded on each update, since the completion flag below
                // depends on the execution instance state.
                _wt = await _data.GetWorkTaskDetailsAsync(WtKey.MobileWorkOrderSeq);
                var taskSteps = await _data.GetTaskStepsAsync(_taskSeq.Value);

                if (taskSteps != null && taskSteps.Any())
                    taskSteps = taskSteps.OrderBy(x => x.JtTaskStep.TaskStepSeq);

                // Steps can be completed only when an execution instance exists and is past
                // Assigned; this flag goes into every summary.
                var canCompleteTaskSteps = _wt?.JtExecutionInstance != null &&
                                           _wt.JtExecutionInstance.Objstate != JtExecutionInstanceStates.Assigned;
                using (Items.DeferRefresh())
                {
                    Items.Clear();
                    // Measurement icon: no equipment object gives Hidden, an object with a test
                    // point gives Measured, and an object without one gives ToBeMeasured.
                    foreach (var taskStepSummary in taskSteps.Select(x =>
                        new TaskStepSummary(x.JtTaskStep,
                            x.EquipmentObject == null
                                ? MeasurementIconState.Hidden
                                : (x.HasTestPoint
                                    ? MeasurementIconState.Measured
                                    : MeasurementIconState.ToBeMeasured),
                            canCompleteTaskSteps, x.EquipmentObject)))
                    {
                        Items.Add(taskStepSummary);

                        // If no step carries the remembered RowId, reselect stays null and the
                        // selection is cleared.
                        if (taskStepSummary.TaskStep.RowId == previousRowId) reselect = taskStepSummary;
                    }
                }

                SelectedItem = reselect;
            }
            else
            {
                Items.Clear();
            }

            }
            finally
            {
                // Reset even if a data call throws, so later updates can run.
                _updatingList = false;
            }
        }

        protected override async void OnDataChanged(DataChangedEventArgs args)
        {
            base.OnDataChanged(args);

            // Only changes to step rows whose Cause is Sync are handled here; other changes only
            // reach the base handler.
            if (args.ChangeSet.HasChanges<JtTaskStepRow>() && args.Cause == "Sync")
            {
                // Reload if the change was not caused by toggling a step
                if (_preventForcedToggleReload)
                {
                    _preventForcedToggleReload = false;
                    return;
                }

                // When a form is attached, an edit made by the user in the
                // form skips one reload and clears the flag.
                if (Behaviours.ForWindowsOSSpecific && RelatedFormData?.IsFormUpdatedByUser == true)
                {
                    RelatedFormData.IsFormUpdatedByUser = false;
                    return;
                }

                await UpdateAsync();
            }
        }

        protected override void OnSelectedItemChanged()
        {
            base.OnSelectedItemChanged();

            OnSelectedItemChanged(SelectedItem);
        }

        private async void OnSelectedItemChanged(TaskStepSummary selectedTaskStep)
        {
            // With nothing selected, listeners get a TaskStepChangedEvent with empty args and the
            // form is emptied rather than left on the old step.
            if (selectedTaskStep == null)
            {
                EventAggregator.GetEvent<TaskStepChangedEvent>().Publish(new TaskStepChangedEventArgs());
                RelatedFormData?.LoadEmpty();
            }
            else
            {
                var taskStep = selectedTaskStep.TaskStep;
                if (RelatedFormData != null)
                {
                    // The form gets the TaskStepSeq of every item, in Items order, along with the
                    // selected one.
                    var taskStepSequences = Items
                        .Select(x => x.TaskStep.TaskStepSeq)
                        .ToArray();

                    // On Windows the form load is awaited; elsewhere it is started on the thread
                    // pool and this handler returns without waiting for it.
                    if(DeviceInfo.OperatingSystem == WelriVio.Utility.OperatingSystem.Windows)
                    {
                        await RelatedFormData.LoadTaskStepAsync(taskStep.TaskStepSeq, WtKey.MobileWorkOrderSeq, taskStepSequences);
                    }
                    else
                    {
                        //Task.Run is used here to prevent redundant calls to OnItemSelected event handler
                        //which is being called twice and causes exception when edit task step and object forms have been opened 
                        //and user is trying to enter serial/lot from the scanner
                        LoadTaskStepForNonWindows(taskStep.TaskStepSeq, WtKey.MobileWorkOrderSeq, taskStepSequences);
                    }
                }
            }
        }

        private void LoadTaskStepForNonWindows(long taskStepSeq, long mobileWorkOrderSeq, long[] taskStepSequences)
        {
            // The task returned by Task.Run is not awaited or kept, so the caller continues at
            // once.
            Task.Run(() => RelatedFormData.LoadTaskStepAsync(taskStepSeq, mobileWorkOrderSeq,
                            taskStepSequences));
        }

        public async Task<bool> ToggleStepCompletionAsync(TaskStepSummary tsSummary)
        {
            // A null summary or a cancelled step is left unchanged and reported as false.
            if (tsSummary == null || tsSummary.TaskStep.Objstate == JtTaskStepStates.Cancelled)
            {
                return false;
            }

            var taskStep = tsSummary.TaskStep;
            // Done becomes Notdone; any other state, such as Notdone, becomes Done, and
            // HandlerMethod is set to match the new state.
            var newState = taskStep.Objstate == JtTaskStepStates.Done
                ? JtTaskStepStates.Notdone
                : JtTaskStepStates.Done;
            var uh = _updateHandler.CreateUpdateHandler();
            uh.Attach(taskStep);
            taskStep.Objstate = newState;
            taskStep.HandlerMethod = taskStep.Objstate == JtTaskStepStates.Done
                ? "Complete__"
                : "In_Complete__";
            // Set before the submit so that the next Sync change of step rows does not reload the
            // list through OnDataChanged.
            _preventForcedToggleReload = true;
            await uh.SubmitChangesAsync();
            // The form is reloaded only when it shows the toggled row, so its state matches the
            // submitted change.
            if (RelatedFormData != null && RelatedFormData.TaskStep != null &&
                RelatedFormData.TaskStep.RowId.Equals(taskStep.RowId))
            {
                var taskStepSequences = Items
                    .Select(x => x.TaskStep.TaskStepSeq)
                    .ToArray();
                await RelatedFormData.LoadTaskStepAsync(taskStep.TaskStepSeq, WtKey.MobileWorkOrderSeq, taskStepSequences);
            }

            return true;
        }

        protected override int OnSortItem(TaskStepSummary x, TaskStepSummary y)
        {
            // Comparer<double?>.Default ranks a step with no OrderNo before any numbered step;
            // equal numbers return 0.
            return Comparer<double?>.Default.Compare(x.TaskStep.OrderNo, y.TaskStep.OrderNo);
        }

        public void GetPreviousTaskStepListData(JtTaskStepRow taskStep, Load direction)
        {
            if (taskStep != null && Items != null && Items.Any() && !_isLoadingNext)
            {
                _isLoadingNext = true;
                List<long> taskStepSeqs = Items.Select(x => x.TaskStep.TaskStepSeq).ToList();
                if (taskStepSeqs != null)
                {
                    int taskStepCount = taskStepSeqs.Count() - 1;
                    // IndexOf returns -1 for a step not in Items; Previous then picks index 0, the
                    // first item, and Next does nothing.
                    int currentIndex = taskStepSeqs.IndexOf(taskStep.TaskStepSeq);
                    int adjecentIndex = -1;
                    // Previous moves to the next index and Next to the prior one: with sequences
                    // 10, 20, 30 and the current step 20 at index 1, Previous selects 30 and Next
                    // selects 10; at either end nothing changes.
                    if (direction == Load.Previous && currentIndex < taskStepCount)
                    {
                        adjecentIndex = currentIndex + 1;
                    }
                    else if (direction == Load.Next && currentIndex > 0)
                    {
                        adjecentIndex = currentIndex - 1;
                    }

                    if (adjecentIndex >= 0 && adjecentIndex <= taskStepCount)
                    {
                        long adjecentTaskStepSeq = taskStepSeqs[adjecentIndex];
                        var selected = Items.Where(x => x.TaskStep.TaskStepSeq == adjecentTaskStepSeq).FirstOrDefault();
                        // Falls back to the first item if no item has the found sequence.
                        SelectedItem = selected ?? Items.FirstOrDefault();
                    }
                }
                _isLoadingNext = false;
            }
        }
    }
}
