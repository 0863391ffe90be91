using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;

namespace Weltador.Mobile.MWorkOrder.Core.ExecutionStates
{
    /// <summary>
    /// This class represents an ExecutionInstance state - WaitingAtLocation.
    /// </summary>
    public class WaitingAtLocation : EiStateBase
    {
        public WaitingAtLocation(WorkTask wt)
            : base(wt)
        {
        }

        /// <summary>
        /// Changes the state of the current execution instance.
        /// </summary>
        /// <param name="newState">The new state of the current execution instance.</param>
        /// <param name="user">The logged in user.</param>
        public override bool ChangeState(ExecutionInstanceTransition newState, string user)
        {
            // Only starting the job or starting movement leaves this state; any other transition
            // leaves the state unchanged and reports false.
            switch (newState)
            {
                case (ExecutionInstanceTransition.StartWork):
                    CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Workstarted;
                    return true;
                case (ExecutionInstanceTransition.Cancel):
                    CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Cancelled;
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a list of all selectable transitions
        /// for execution state: WaitingAtLocation
        /// </summary>
        public override IEnumerable<ExecutionInstanceTransition> SelectableTransitions
        {
            get
            {
                var trans = new List<ExecutionInstanceTransition>
                {
                    ExecutionInstanceTransition.StartWork,
                    ExecutionInstanceTransition.Cancel
                };

                return trans;
            }
        }

        /// <summary>
        /// Gets a list of transitions applicable for the current work task from a workflow
        /// </summary>
        public override async Task<IEnumerable<ExecutionInstanceTransition>> GetFilteredTransitions()
        {
            // The list is copied so removals do not affect SelectableTransitions, which builds a
            // fresh list on every get.
            var trans = SelectableTransitions.ToList();

            // Remove start movement from transitions list if abort & reject is not allowed
            if (! await CanAbortReject())
            {
                // Starting movement leaves the site without doing the job, so it is offered only
                // when abort and reject are allowed for this task.
                trans.Remove(ExecutionInstanceTransition.Cancel);
            }

            // Limit number of active WAs per assignee based on workflow setting
            if (await LimitMultipleActiveWAs())
            {
                // The job cannot be started while the assignee already has another active
                // assignment in the same workflow, unless the workflow allows multiple
                // assignments.
                trans.Remove(ExecutionInstanceTransition.StartWork);
            }

            return trans;
        }
        
        /// <summary>
        /// Return a list a all execution instance actions
        /// </summary>
        public override IEnumerable<ExecutionInstanceActionType> GetExecutionInstanceActions()
        {
            var actions = new List<ExecutionInstanceActionType>
            {
                // An UPDATE_EI action is always shown for a WA
                ExecutionInstanceActionType.EditWorkAssignment,
                // In preview state of work we can add materials
                ExecutionInstanceActionType.Materials,
                // In preview state of work we can record expenses
                ExecutionInstanceActionType.Expenses,
                // In preview state of work we can view route
                ExecutionInstanceActionType.ROUTE,
                // In preview state of work we can add Comments
                ExecutionInstanceActionType.COMMENTS
            };

            // Abort only visible if it is an assignment (neither pooled nor kept in the pool)
            if (!CurrentWorkTask.IsPool && !CurrentWorkTask.IsPoolKeep)
                actions.Add(ExecutionInstanceActionType.ABORT_EI);

            // Time, start, movement and completion actions are always listed and are then limited
            // only by permissions.
            actions.Add(ExecutionInstanceActionType.Time);
            actions.Add(ExecutionInstanceActionType.START_JOB);
            actions.Add(ExecutionInstanceActionType.START_MOVEMENT);
            actions.Add(ExecutionInstanceActionType.COMPLETE_EI);

            // In preview state of work we can add more work
            actions.Add(ExecutionInstanceActionType.NewWorkOrder);
            // In preview state of work we can add individual
            actions.Add(ExecutionInstanceActionType.ADD_INDIVIDUAL);
            // Movement clocking either within WA or from WAL
            actions.Add(ExecutionInstanceActionType.MOVEMENT);
            // Searching labor time outside of start movement
            actions.Add(ExecutionInstanceActionType.LABOR_TIME_FOR_WORK_TASK);
            actions.Add(ExecutionInstanceActionType.DocumentManagement);

            // Actions the user has no permission for are dropped here, after the list is built;
            // workflow-based filtering is handled separately by
            // GetFilteredExecutionInstanceActions.
            return actions.Where(x => Permissions.CanUseExecutionInstanceAction(x));
        }

        /// <summary>
        /// Action performed before ExecutionInstance state change
        /// </summary>
        public override async Task<bool> BeforeStateChangeAsync(ExecutionInstanceTransitionOptions options)
        {
            var dialogParams = new List<DialogParam>();

            // Starting movement shows the move info step first, then the clocking step, so the
            // wizard runs two steps; starting the job runs only the clocking step.
            if (options.Transition == ExecutionInstanceTransition.Cancel)
            {
                // Also create the jt_move param
                dialogParams.Add(new DialogParam
                {
                    StepType = WizardStepType.MoveInfoStep,
                    WorkTask = CurrentWorkTask,
                    Parameter = options
                });
            }

            // The clocking step is added for every transition, including ones this state does not
            // handle in ChangeState.
            dialogParams.Add(new DialogParam
            {
                StepType = WizardStepType.ClockingInfoStep,
                WorkTask = CurrentWorkTask,
                Parameter = options
            });

            // The state change continues only when the wizard dialog returns true.
            return await WizardDialogService.OpenDialog(dialogParams);
        }
    }
}
