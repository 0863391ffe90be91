/*
 * Defines the on-route state of an execution instance: the transitions it accepts and offers, the
 * action menu it exposes and the hooks around a state change. SelectableTransitions gives the full
 * candidate list, which GetFilteredTransitions narrows using the hold flag, abort and
 * active-assignment checks, and workflow rules. Before a change, BeforeStateChangeAsync runs a
 * wizard or refuses the transition. ChangeState then writes the new state. Afterwards,
 * AfterStateChangeAsync stamps the assignment start time the first time the instance leaves
 * Accepted.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.ExecutionStates
{
    public class OnRoute : EiStateBase
    {
        public OnRoute(WorkTask wt)
            : base(wt)
        {
        }

        /// <summary>
        /// StartWork, Cancel and Arrived move Objstate to a new state. OnHold and OffHold only
        /// toggle the work order's OnHold flag, so the instance stays on route. Any other
        /// transition returns false and changes nothing.
        /// </summary>
        public override bool ChangeState(ExecutionInstanceTransition newState, string user)
        {
            switch (newState)
            {
                case ExecutionInstanceTransition.StartWork:
                    CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Workstarted;
                    return true;
                case ExecutionInstanceTransition.Cancel:
                    CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Cancelled;
                    return true;   
                case ExecutionInstanceTransition.Arrived:
                    CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Waitingatlocation;
                    return true;   
                case ExecutionInstanceTransition.OnHold:
                    CurrentWorkTask.MobileWorkOrder.OnHold = FndBoolean.True;
                    return true;
                case ExecutionInstanceTransition.OffHold:
                    CurrentWorkTask.MobileWorkOrder.OnHold = FndBoolean.False;
                    return true;
            }

            return false;
        }

        public override IEnumerable<ExecutionInstanceTransition> SelectableTransitions
        {
            get
            {
                // A new list is built on every read, so callers that edit the result do not affect
                // later reads.
                List<ExecutionInstanceTransition> trans = new List<ExecutionInstanceTransition>();   
                trans.Add(ExecutionInstanceTransition.Cancel);
                trans.Add(ExecutionInstanceTransition.Arrived);
                trans.Add(ExecutionInstanceTransition.StartWork);
                trans.Add(ExecutionInstanceTransition.OffHold);
                trans.Add(ExecutionInstanceTransition.OnHold);
                return trans;
            }
        }

        public override async Task<IEnumerable<ExecutionInstanceTransition>> GetFilteredTransitions()
        {
            List<ExecutionInstanceTransition> trans = SelectableTransitions.ToList();

            // While on hold, every transition except OffHold is removed, and OffHold is kept only
            // when the RESTART action is allowed. When not on hold, OffHold is never offered.
            if (CurrentWorkTask.IsOnHold)
            {
                trans.Remove(ExecutionInstanceTransition.Cancel);
                trans.Remove(ExecutionInstanceTransition.Arrived);
                trans.Remove(ExecutionInstanceTransition.StartWork);
                trans.Remove(ExecutionInstanceTransition.OnHold);

                if (!IsWorkflowActionAllowed("RESTART"))
                    trans.Remove(ExecutionInstanceTransition.OffHold);
            }
            else
            {
                trans.Remove(ExecutionInstanceTransition.OffHold);
            }
            
            // These checks run after the hold branch, so they only ever remove further entries
            // from what is left.
            if ((!await CanAbortReject()))
                trans.Remove(ExecutionInstanceTransition.Cancel);

            if (await LimitMultipleActiveWAs())
            {
                trans.Remove(ExecutionInstanceTransition.Travel);
                trans.Remove(ExecutionInstanceTransition.StartWork);
            }

            if (!IsWorkflowActionAllowed("ONHOLD"))
                trans.Remove(ExecutionInstanceTransition.OnHold);

            if (!IsWorkflowActionAllowed("WAITING_AT_LOCATION"))
                trans.Remove(ExecutionInstanceTransition.Arrived);

            // A mandatory waiting-at-location step means work cannot start directly from the
            // route. For example, if the instance is not on hold and every check passes, the
            // result is Cancel, Arrived and OnHold.
            if (IsWorkflowActionMandatory("WAITING_AT_LOCATION"))
                trans.Remove(ExecutionInstanceTransition.StartWork);

            return trans;
        }

        public override IEnumerable<ExecutionInstanceActionType> GetExecutionInstanceActions()
        {
            List<ExecutionInstanceActionType> list = new List<ExecutionInstanceActionType>();

            list.Add(ExecutionInstanceActionType.WayPoints);
            list.Add(ExecutionInstanceActionType.Details);
            list.Add(ExecutionInstanceActionType.DocumentManagement);
            list.Add(ExecutionInstanceActionType.Notes);     
            list.Add(ExecutionInstanceActionType.TaskSteps);


            // Duration is hidden for pool and pool-keep tasks.
            if (!CurrentWorkTask.IsPool && !CurrentWorkTask.IsPoolKeep)
                list.Add(ExecutionInstanceActionType.Duration);

            list.Add(ExecutionInstanceActionType.Pictures);
            list.Add(ExecutionInstanceActionType.ServiceReports);
            list.Add(ExecutionInstanceActionType.Packages);
            list.Add(ExecutionInstanceActionType.Questionnaires);
            list.Add(ExecutionInstanceActionType.Materials);
            list.Add(ExecutionInstanceActionType.CustomerSignature);
            list.Add(ExecutionInstanceActionType.EngineerSignature);
            list.Add(ExecutionInstanceActionType.Expenses);
            list.Add(ExecutionInstanceActionType.Returns);

            // Where is deferred, so permissions are checked when the caller enumerates the result,
            // not when this method returns.
            return list.Where(x => Permissions.CanUseExecutionInstanceAction(x));
        }

        public override async Task<bool> BeforeStateChangeAsync(ExecutionInstanceTransitionOptions options)
        {
            List<DialogParam> dialogParams = new List<DialogParam>();
            // Hold and cancel first go through the hold/suspend/reject step, before the form
            // summary that every accepted transition ends with.
            if (options.Transition == ExecutionInstanceTransition.OnHold || options.Transition == ExecutionInstanceTransition.Cancel)
            {
                dialogParams.Add(new DialogParam(){StepType = WizardStepType.HoldSuspendReject,WorkTask = CurrentWorkTask, Parameter = options});
            }

            // Completing is not allowed straight from the route: the user gets an error alert, no
            // wizard opens, and false stops the change.
            if (options.Transition == ExecutionInstanceTransition.Complete)
            {
                await Resolver.Resolve<WelriVio.UI.Services.IDialogService>().Alert(Localisation.Properties.Resources.Error,
                    String.Format(Resources.StateChangeInvalid, ExecutionInstanceState.OnRoute, options.Transition), false);
                return false;
            }

            dialogParams.Add(new DialogParam() { StepType = WizardStepType.FormSummary, WorkTask = CurrentWorkTask, Parameter = options });
            // The wizard's result decides whether the state change goes ahead.
            return await WizardDialogService.OpenDialog(dialogParams);
        }

        public override async Task<bool> AfterStateChangeAsync(IEiStateBase oldState, ExecutionInstanceTransitionOptions options)
        {           
            // AssignmentStart is set only on the first move out of Accepted while it is still
            // empty, so an existing value is never overwritten.
            if (CurrentWorkTask.JtExecutionInstance != null)
            if (oldState.CurrentState == JtExecutionInstanceStates.Accepted)
                if (CurrentWorkTask.JtExecutionInstance.AssignmentStart == null)
                {
                    // The row is attached to the update handler before it is modified, so the new
                    // timestamp is part of what SubmitChangesAsync saves.
                    UpdateHandler.Attach<JtExecutionInstanceRow>(CurrentWorkTask.JtExecutionInstance);
                    CurrentWorkTask.JtExecutionInstance.AssignmentStart = DateTime.Now;
                    await UpdateHandler.SubmitChangesAsync();
                }

            return await base.AfterStateChangeAsync(oldState, options);
        }
    }
}
