/*
 * Decides which actions a task step screen may offer and whether next and previous step moves are
 * possible. Each action first checks a user permission, then the shared state check on the work
 * task and step, then, for named actions, the workflow rule in the data handler. Step moves come
 * from the step's place in a filtered list of step seq ids.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    public class TaskStepHandler
    {
        private IDataHandler _dataHandler;
        private IAppPermissions _permissions;
        private WorkTask _workTask;

        public TaskStepHandler(WorkTask workTask, IDataHandler dataHandler, IAppPermissions permissions)
        {
            _dataHandler = dataHandler;
            _permissions = permissions;
            _workTask = workTask;
        }

        private bool CanShowButtonByState(JtTaskStepRow taskStep)
        {
            bool canShow = false;
            // No work task, or a task on hold, hides every action before state or workflow is
            // checked.
            if (_workTask == null||_workTask.IsOnHold)
            {
                return false;
            }

            switch (_workTask.JtExecutionInstance.Objstate)
            {
                case JtExecutionInstanceStates.Undefined:
                case JtExecutionInstanceStates.Removed:
                case JtExecutionInstanceStates.Cancelled:
                    canShow = false;
                    break;
                default:
                    canShow = true;
                    break;
            }

            // A step in state Generated hides actions even when the execution instance allows
            // them.
            if (taskStep.Objstate == JtTaskStepStates.Generated)
            {
                canShow = false;
            }

            return canShow;
        }


        private async Task<bool> CanShowButton(JtTaskStepRow taskStep, string action)
        {
            if (!CanShowButtonByState(taskStep))
            {
                return false;
            }

            // A null or empty action skips the workflow query, so only the state rules decide.
            return string.IsNullOrEmpty(action) || await _dataHandler.IsActionAllowedByWorkflow(_workTask, action);
        }

        public async Task<bool> CanShowAddPicture(JtTaskStepRow taskStep)
        {
            // The permission is checked first, so no workflow query runs when it is missing.
            return _permissions.CanUsePictures() && await CanShowButton(taskStep, "PICTURES");
        }

        public async Task<bool> CanShowAddDocument(JtTaskStepRow taskStep)
        {
            return _permissions.CanAddNewDocument() && await CanShowButton(taskStep, "DOCUMENT_ATTACHMENTS");
        }

        public async Task<bool> CanShowAddTask(JtTaskStepRow taskStep)
        {
            return await CanShowButton(taskStep, "NEW_TASK_ON_TASK_STEP");
        }

        public async Task<bool> CanShowNewWork(JtTaskStepRow taskStep)
        {
            return await CanShowButton(taskStep, "NEW_WO_ON_TASK_STEP");
        }

        public async Task<bool> CanShowMeasurements(JtTaskStepRow taskStep)
        {
            // Measurements need a connected object, the permission, an object that is found and at
            // least one parameter for it; only then do the state rules apply, with no workflow
            // action.
            if (!string.IsNullOrEmpty(taskStep.ObjectConnectionRowkey) && _permissions.CanManageObjectMeasurements())
            {
                var objConn = await _dataHandler.GetEquipmentObjectFromRowKeyAsync(taskStep.ObjectConnectionRowkey);
                if (objConn!=null&&await _dataHandler.GetEquipmentObjectParamsCountAsync(objConn.Contract, objConn.MchCode) > 0)
                {
                    return await CanShowButton(taskStep, null);
                }
            }
            return false;
        }

        public TaskStepDirectionState CanMoveToNextTaskStep(JtTaskStepRow taskStep,
            List<long> filteredTaskStepSeqIds)
        {
            // With a null list both moves stay false.
            bool canMoveNext = false;
            bool canMovePrev = false;
            if (filteredTaskStepSeqIds != null)
            {
                int maxIndex = filteredTaskStepSeqIds.Count() - 1;
                // With ids [10,20,30] and step 20 the index is 1 and max is 2, so both moves are
                // true; step 10 gives index 0, so only next. A step not in the list gives -1: next
                // is true when the list has any ids, previous is false.
                int currentIndex = filteredTaskStepSeqIds.IndexOf(taskStep.TaskStepSeq);
                if (currentIndex <= maxIndex)
                {
                    canMoveNext = (currentIndex + 1) <= maxIndex;
                }

                if (currentIndex >= 0)
                {
                    canMovePrev = (currentIndex - 1) >= 0;
                }
            }

            return new TaskStepDirectionState(canMoveNext, canMovePrev);
        }

        public struct TaskStepDirectionState
        {
            public bool IsPreviousEnable { get; }
            public bool IsNextEnable { get; }

            public TaskStepDirectionState(bool isNextEnable, bool isPreviousEnable)
            {
                IsNextEnable = isNextEnable;
                IsPreviousEnable = isPreviousEnable;
            }
        }
    }
}
