/*
 * Governs a work task's execution instance while it is in the Assigned state. The full transition
 * set is Accept, Return and Cancel. GetFilteredTransitions narrows it first by task kind (pool,
 * to-plan or other), then by CanAbortReject and the visit chain. BeforeStateChangeAsync queues
 * wizard steps or refuses travel and work transitions with an alert. ChangeState writes the
 * outcome to Objstate. AfterStateChangeAsync navigates away after a Return and then defers to the
 * base class.
 */
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.UI.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.ExecutionStates
{
    public class Assigned : EiStateBase
    {
        public Assigned(WorkTask wt) : base(wt) { }

        /// <summary>
        /// Only Objstate on the in-memory instance is set. Any transition other than Accept, Cancel
        /// or Return returns false.
        /// </summary>
        public override bool ChangeState(ExecutionInstanceTransition newState, string user)
        {
            switch (newState)
            {
                case ExecutionInstanceTransition.Accept:
                    // Accepting moves the instance to Accepted.
                    CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Accepted;
                    return true;
                case ExecutionInstanceTransition.Cancel:
                    CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Cancelled;
                    return true;
                case ExecutionInstanceTransition.Return:
                    // For a to-plan task, Return records Cancelled rather than a finished
                    // state. For any other task it returns false and nothing changes.
                    if (CurrentWorkTask.IsToPlan)
                    {
                        CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Cancelled;
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The possible transitions from assigned state
        /// </summary>
        public override IEnumerable<ExecutionInstanceTransition> SelectableTransitions
        {
            get
            {
                // A fresh list is built on each read, in the order Accept, Return, Cancel.
                var trans = new List<ExecutionInstanceTransition>();
                trans.Add(ExecutionInstanceTransition.Accept);
                trans.Add(ExecutionInstanceTransition.Return);
                trans.Add(ExecutionInstanceTransition.Cancel);

                return trans;
            }
        }

        public override async Task<IEnumerable<ExecutionInstanceTransition>> GetFilteredTransitions()
        {
            var trans = SelectableTransitions.ToList();
            // The task-kind branches are exclusive and checked in this order, so a task that is
            // both pool and to-plan follows the pool branch. Before the later checks, a pool task
            // keeps only Accept and a to-plan task keeps only Return. Any other task keeps Accept
            // and Cancel.
            if (CurrentWorkTask.IsPool)
            {
                trans.Remove(ExecutionInstanceTransition.Return);
                trans.Remove(ExecutionInstanceTransition.Cancel);
            }
            else if (CurrentWorkTask.IsToPlan)
            {
                trans.Remove(ExecutionInstanceTransition.Accept);
                trans.Remove(ExecutionInstanceTransition.Cancel);
            }
            else
            {
                trans.Remove(ExecutionInstanceTransition.Return);
            }

            // Cancel survives only if CanAbortReject returns true. For a pool or to-plan task
            // Cancel is already gone, so this changes nothing there.
            if (!await CanAbortReject()) trans.Remove(ExecutionInstanceTransition.Cancel);
            // An unsatisfied visit chain clears every transition, leaving an empty list.
            if (!await DataHandler.IsVisitChainSatisfied(CurrentWorkTask))
            {
                trans.Remove(ExecutionInstanceTransition.Accept);
                trans.Remove(ExecutionInstanceTransition.Return);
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

            // AssignResponsible appears only for tasks that are neither pool nor pool-keep.
            // Compared with Accepted, this state offers no Tools, Record, Forward,
            // MeasurementCheck or MyTeam actions.
            if (!CurrentWorkTask.IsPool && !CurrentWorkTask.IsPoolKeep)
                actions.Add(ExecutionInstanceActionType.AssignResponsible);

            actions.Add(ExecutionInstanceActionType.Planning);
            actions.Add(ExecutionInstanceActionType.Details);
            actions.Add(ExecutionInstanceActionType.SibApplication);
            actions.Add(ExecutionInstanceActionType.ProductionNews);

            // Permission filtering is deferred and reruns on each enumeration.
            return actions.Where(x => Permissions.CanUseExecutionInstanceAction(x));
        }

        /// <summary>
        /// Only a Return navigates here: back when the navigation stack allows it, otherwise to the
        /// execution instance list with a null argument. Every transition, Return included, then
        /// goes on to the base implementation, whose result is returned.
        /// </summary>
        public override Task<bool> AfterStateChangeAsync(IEiStateBase oldState, ExecutionInstanceTransitionOptions options)
        {
            if (options.Transition == ExecutionInstanceTransition.Return)
            {
                if (NavigationService.CanGoBack()) NavigationService.GoBack();
                else NavigationService.NavigateToExecutionInstanceList(null);
            }
            return base.AfterStateChangeAsync(oldState, options);
        }

        public override async Task<bool> BeforeStateChangeAsync(ExecutionInstanceTransitionOptions options)
        {
            var dialogs = new List<DialogParam>();

            // A Cancel gets the HoldSuspendReject step before the Confirm step, so two steps are
            // shown. Accept and Return get Confirm alone.
            if (options.Transition == ExecutionInstanceTransition.Cancel)
            {
                dialogs.Add(new DialogParam()
                {
                    StepType = WizardStepType.HoldSuspendReject,
                    WorkTask = CurrentWorkTask,
                    Parameter = options
                });
            }
            // Travel, Arrived, StartWork and Pending are refused here. An alert naming Assigned
            // and the requested transition is shown, and false is returned without opening any
            // wizard.
            if (options.Transition == ExecutionInstanceTransition.Travel || 
                options.Transition == ExecutionInstanceTransition.Arrived || 
                options.Transition == ExecutionInstanceTransition.StartWork || 
                options.Transition == ExecutionInstanceTransition.Pending)
            {
                await Resolver.Resolve<IDialogService>().Alert(Resources.Error, string.Format(Resources.StateChangeInvalid, ExecutionInstanceState.Assigned, options.Transition), false);

                return false;
            }

            dialogs.Add(new DialogParam()
            {
                StepType = WizardStepType.Confirm,
                WorkTask = CurrentWorkTask,
                Parameter = options
            });
                
            // Returns the result of OpenDialog for the queued steps.
            return await WizardDialogService.OpenDialog(dialogs);
        }
    }
}
