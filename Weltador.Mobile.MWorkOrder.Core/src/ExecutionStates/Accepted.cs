/*
 * Governs a work task's execution instance while it is in the Accepted state.
 * SelectableTransitions lists Travel, StartWork and Cancel. GetFilteredTransitions copies that
 * list and drops entries according to workflow actions, the CanAbortReject and
 * LimitMultipleActiveWAs checks and the visit chain. ChangeState maps the chosen transition onto
 * the instance's Objstate. BeforeStateChangeAsync either builds the wizard steps for a change or
 * refuses it with an alert. GetExecutionInstanceActions supplies the actions for this state,
 * filtered by user permissions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.ExecutionStates;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.UI.Services;

namespace Weltador.Mobile.MWorkOrder.Core.ExecutionStates
{
    public class Accepted : EiStateBase
    {
        public Accepted(WorkTask wt) : base(wt) { }

        /// <summary>
        /// Only the in-memory Objstate is set here, and nothing is saved. Travel leads to Onroute,
        /// StartWork to Workstarted and Cancel to Cancelled. Every other transition returns false
        /// and leaves Objstate as it was.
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
                case ExecutionInstanceTransition.Travel:
                    CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Onroute;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The possible transitions from accepted state
        /// </summary>
        public override IEnumerable<ExecutionInstanceTransition> SelectableTransitions
        {
            get
            {
                // A fresh list is built on each read, in the order Travel, StartWork, Cancel.
                var trans = new List<ExecutionInstanceTransition>();
                trans.Add(ExecutionInstanceTransition.Travel);
                trans.Add(ExecutionInstanceTransition.StartWork);
                trans.Add(ExecutionInstanceTransition.Cancel);

                return trans;
            }
        }

        public override async Task<IEnumerable<ExecutionInstanceTransition>> GetFilteredTransitions()
        {
            // The checks below only remove and never add. List.Remove on an absent item just
            // returns false, so overlapping checks are harmless. For example, with ONROUTE not
            // allowed and the visit chain unsatisfied, Travel is removed twice and the result is
            // empty.
            var trans = SelectableTransitions.ToList();
            // Travel is tied to the ONROUTE workflow action, so it is hidden when that
            // action is not allowed.
            if (!IsWorkflowActionAllowed("ONROUTE")) trans.Remove(ExecutionInstanceTransition.Travel);
            // When ONROUTE is mandatory, StartWork is hidden so the technician must go on route first.
            if (IsWorkflowActionMandatory("ONROUTE")) trans.Remove(ExecutionInstanceTransition.StartWork);
            // Cancel stays only when CanAbortReject returns true.
            if (!await CanAbortReject()) trans.Remove(ExecutionInstanceTransition.Cancel);
            // When this returns true, both transitions that move the task forward are dropped,
            // leaving at most Cancel.
            if (await LimitMultipleActiveWAs())
            {
                trans.Remove(ExecutionInstanceTransition.Travel);
                trans.Remove(ExecutionInstanceTransition.StartWork);
            }
            // An unsatisfied visit chain removes all three transitions, so the result is empty
            // whatever the earlier checks kept.
            if (!await DataHandler.IsVisitChainSatisfied(CurrentWorkTask))
            {
                trans.Remove(ExecutionInstanceTransition.Travel);
                trans.Remove(ExecutionInstanceTransition.StartWork);
                trans.Remove(ExecutionInstanceTransition.Cancel);
            }
            return trans;
        }

        /// <summary>
        /// The authorized actions for this state
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<ExecutionInstanceActionType> GetExecutionInstanceActions()
        {
            var actions = new List<ExecutionInstanceActionType>();
            actions.Add(ExecutionInstanceActionType.Info);
            actions.Add(ExecutionInstanceActionType.SearchContact);
            actions.Add(ExecutionInstanceActionType.Status);
            actions.Add(ExecutionInstanceActionType.Addresses);
            actions.Add(ExecutionInstanceActionType.AssignReportedBy);

            // AssignResponsible is offered only when the task is neither a pool nor a pool-keep
            // task; the rest of the list is fixed.
            if (!CurrentWorkTask.IsPool && !CurrentWorkTask.IsPoolKeep)
                actions.Add(ExecutionInstanceActionType.AssignResponsible);

            actions.Add(ExecutionInstanceActionType.Planning);
            actions.Add(ExecutionInstanceActionType.Details);
            actions.Add(ExecutionInstanceActionType.Tools);
            actions.Add(ExecutionInstanceActionType.SibApplication);
            actions.Add(ExecutionInstanceActionType.Record);
            actions.Add(ExecutionInstanceActionType.Forward);
            actions.Add(ExecutionInstanceActionType.MeasurementCheck);
            actions.Add(ExecutionInstanceActionType.MyTeam);
            actions.Add(ExecutionInstanceActionType.ProductionNews);

            // Where is lazy, so each enumeration of the result calls CanUseExecutionInstanceAction
            // again for every action.
            return actions.Where(x => Permissions.CanUseExecutionInstanceAction(x));
        }

        public override async Task<bool> BeforeStateChangeAsync(ExecutionInstanceTransitionOptions options)
        {
            var dialogs = new List<DialogParam>();

            // For Cancel, the HoldSuspendReject step is queued ahead of the Confirm step added
            // below, so the wizard gets two steps. Other permitted transitions get only Confirm.
            if (options.Transition == ExecutionInstanceTransition.Cancel)
            {
                dialogs.Add(new DialogParam()
                {
                    StepType = WizardStepType.HoldSuspendReject,
                    WorkTask = CurrentWorkTask,
                    Parameter = options
                });
            }
            // Accept and Return are refused with an alert, and no wizard step opens for
            // them.
            if (options.Transition == ExecutionInstanceTransition.Accept || options.Transition == ExecutionInstanceTransition.Return)
            {
                // The message is built from the StateChangeInvalid resource, with Accepted and the
                // requested transition as its arguments.
                await Resolver.Resolve<IDialogService>().Alert(Resources.Error, string.Format(Resources.StateChangeInvalid, ExecutionInstanceState.Accepted, options.Transition), false);

                return false;
            }

            dialogs.Add(new DialogParam()
            {
                StepType = WizardStepType.Confirm,
                WorkTask = CurrentWorkTask,
                Parameter = options
            });

            // The method's result is whatever OpenDialog returns for the queued steps.
            return await WizardDialogService.OpenDialog(dialogs);
        }
    }
}
