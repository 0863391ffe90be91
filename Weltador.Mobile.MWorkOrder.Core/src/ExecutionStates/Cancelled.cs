/*
 * Handles a work task whose execution instance has been cancelled, where Return is the only
 * transition. Return does not touch Objstate; ChangeState marks the mobile work order's KeepReturn
 * instead. AfterStateChangeAsync runs an optional keep dialog and processes a follow-on visit
 * chain. It then saves the work order and either navigates away or offers a new work assignment.
 * BeforeStateChangeAsync asks only for confirmation.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.ExecutionStates
{
    /// <summary>
    /// Cancelled state: the only transition is Return, which marks the mobile work order as
    /// Return.
    /// </summary>
    public class Cancelled : EiStateBase
    {
        public Cancelled(WorkTask wt) : base(wt) { }

        public override IEnumerable<ExecutionInstanceTransition> SelectableTransitions
        {
            get
            {
                var trans = new List<ExecutionInstanceTransition>();
                trans.Add(ExecutionInstanceTransition.Return);

                return trans;
            }
        }

        public override async Task<IEnumerable<ExecutionInstanceTransition>> GetFilteredTransitions()
        {
            // No filtering, so Return is always offered.
            return await Task.FromResult(SelectableTransitions);
        }

        /// <summary>
        /// The authorized actions for this state
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<ExecutionInstanceActionType> GetExecutionInstanceActions()
        {
            // Only SibApplication and Reporting are offered, and each still needs
            // CanUseExecutionInstanceAction to pass.
            var actions = new List<ExecutionInstanceActionType>();
            actions.Add(ExecutionInstanceActionType.SibApplication);
            actions.Add(ExecutionInstanceActionType.Reporting);
           

            return actions.Where(x => Permissions.CanUseExecutionInstanceAction(x));
        }

        public override bool ChangeState(ExecutionInstanceTransition newState, string user)
        {
            // Any transition other than Return returns false and leaves the work order unchanged.
            if (newState == ExecutionInstanceTransition.Return)
            {
                CurrentWorkTask.MobileWorkOrder.KeepReturn = MobileKeepReturn.Return;
                return true;
            }
            return false;
        }

        public override async Task<bool> AfterStateChangeAsync(IEiStateBase oldState, ExecutionInstanceTransitionOptions options)
        {
           var result = true;
            var dialogs = new List<DialogParam>();

            // The keep step is queued only when the task came from a pool-keep task and
            // KEEP_WA_AFTER_COMPLETION is allowed. OpenDialog is called even with an empty list,
            // and its result becomes the method's return value. The steps after it run regardless
            // of that result.
            if (await ExecutionInstanceHandler.IsFromPoolKeepTask(CurrentWorkTask) &&  IsWorkflowActionAllowed("KEEP_WA_AFTER_COMPLETION"))
            {
                dialogs.Add(new DialogParam()
                {
                    StepType = WizardStepType.ReportInFindKeepDialog,
                    WorkTask = CurrentWorkTask,
                    Parameter = options
                });
            }

            result = await WizardDialogService.OpenDialog(dialogs);

            // A follow-on visit chain is processed only when the task has one and FollowOn is
            // True.
            if (CurrentWorkTask.HasVisitChain && CurrentWorkTask.JtExecutionInstance.FollowOn == FndBoolean.True)
            {
                await ExecutionInstanceHandler.ProcessWorkAssignmentChain(CurrentWorkTask);
            }

            // The work order is attached to UpdateHandler before KeepReturn is set, and
            // SubmitChangesAsync then saves it. ChangeState sets the same value in memory only.
            UpdateHandler.Attach(CurrentWorkTask.MobileWorkOrder);
            CurrentWorkTask.MobileWorkOrder.KeepReturn = MobileKeepReturn.Return;
            await UpdateHandler.SubmitChangesAsync();

            // Leaving Assigned or Accepted just navigates back, or to the list when there is
            // nothing to go back to. From any other state, the user may be offered a new work
            // assignment instead.
            if (!(oldState is Assigned) && !(oldState is Accepted))
            {
                await AskToCreateNewWorkTask(true);
            }
            else if (NavigationService.CanGoBack()) NavigationService.GoBack();
            else NavigationService.NavigateToExecutionInstanceList(null);

            return result;
        }

        private async Task AskToCreateNewWorkTask(bool allowReturnToList)
        {
            // Nothing happens for a pool-keep task with an execution instance. Otherwise
            // NEW_WORK_ASSIGNMENT decides: when mandatory, new work opens directly, and when only
            // allowed, the user is asked first. With neither setting, no navigation happens here.
            if (!CurrentWorkTask.IsPoolKeepWithExecutionInstance)
            {
                if (IsWorkflowActionMandatory("NEW_WORK_ASSIGNMENT"))
                {
                    CommonStateMethods.NavigateToNewWork(CurrentWorkTask);
                }
                else if (IsWorkflowActionAllowed("NEW_WORK_ASSIGNMENT"))
                {
                    await CommonStateMethods.AskToCreateNewWorkAssignment(this, CurrentWorkTask, allowReturnToList);
                }
            }
        }

        public override async Task<bool> BeforeStateChangeAsync(ExecutionInstanceTransitionOptions options)
        {
            // Every change from this state gets a single Confirm step, with no alert branch.
            var dialogs = new List<DialogParam>();

            dialogs.Add(new DialogParam()
            {
                StepType = WizardStepType.Confirm,
                WorkTask = CurrentWorkTask,
                Parameter = options
            });

            return await WizardDialogService.OpenDialog(dialogs);
        }
    }
}
