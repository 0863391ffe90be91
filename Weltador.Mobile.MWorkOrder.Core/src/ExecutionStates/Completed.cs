/*
 * Decides what a work task in the completed status offers and what happens after a transition is
 * taken. GetExecutionInstanceActions builds the action list and filters it by permission.
 * GetFilteredTransitions narrows SelectableTransitions using the work order's KeepReturn and
 * ReturnTravel values and the RETURN_TRAVEL_TIME_RECORDS workflow action. ChangeState handles only
 * Return. AfterStateChangeAsync first stamps the assignment finish time if it is unset, then
 * navigates back on Return, toggles return travel, or runs the completion wizard.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Core.Surveys;

namespace Weltador.Mobile.MWorkOrder.Core.ExecutionStates
{
    public class Completed : EiStateBase
    {
        public Completed(WorkTask wt) : base(wt)
        {
        }

        /// <summary>
        /// The actions keep the order they are added in. Hotjob is inserted only when the task is
        /// neither pool nor pool-keep, so for a pool task the list is the same minus Hotjob.
        /// </summary>
        public override IEnumerable<ExecutionInstanceActionType> GetExecutionInstanceActions()
        {
            var availableactions = new List<ExecutionInstanceActionType>
            {
                ExecutionInstanceActionType.History,
                ExecutionInstanceActionType.Problems,
                ExecutionInstanceActionType.Cost,
                ExecutionInstanceActionType.DocumentManagement,
                ExecutionInstanceActionType.Repair
            };
            if (!CurrentWorkTask.IsPool && !CurrentWorkTask.IsPoolKeep)
                availableactions.Add(ExecutionInstanceActionType.Hotjob);
            availableactions.Add(ExecutionInstanceActionType.NewTask);
            availableactions.Add(ExecutionInstanceActionType.Register);
            availableactions.Add(ExecutionInstanceActionType.RegisterMass);
            availableactions.Add(ExecutionInstanceActionType.ItemProperties);
            availableactions.Add(ExecutionInstanceActionType.WarrantyClaims);
            // Where is lazy, so the permission check runs each time the caller enumerates the
            // result, not when this method returns.
            return availableactions.Where(x => Permissions.CanUseExecutionInstanceAction(x));
        }

        /// <summary>
        /// A new list is built on every read, so removals made by GetFilteredTransitions never
        /// affect a later read.
        /// </summary>
        public override IEnumerable<ExecutionInstanceTransition> SelectableTransitions
        {
            get
            {
                var st = new List<ExecutionInstanceTransition>();
                st.Add(ExecutionInstanceTransition.Return);
                st.Add(ExecutionInstanceTransition.StartReturnTravel);
                st.Add(ExecutionInstanceTransition.StopReturnTravel);
                return st;
            }
        }

        public override async Task<IEnumerable<ExecutionInstanceTransition>> GetFilteredTransitions()
        {
            var trans = SelectableTransitions.ToList();
            // Any keep-return value other than No, such as Keep after ChangeState, hides the
            // keep transition so it cannot be requested twice.
            if (CurrentWorkTask.MobileWorkOrder.KeepReturn != MobileKeepReturn.No)
                trans.Remove(ExecutionInstanceTransition.Return);
            // When the workflow does not allow return-travel time records, both travel transitions
            // are dropped whatever ReturnTravel holds.
            if (!IsWorkflowActionAllowed("RETURN_TRAVEL_TIME_RECORDS"))
            {
                trans.Remove(ExecutionInstanceTransition.StopReturnTravel);
                trans.Remove(ExecutionInstanceTransition.StartReturnTravel);
            }
            // Without a return-travel value neither travel transition is offered; otherwise only
            // the one that toggles the current value remains, e.g. Start leaves only
            // StopReturnTravel.
            if (CurrentWorkTask.MobileWorkOrder.ReturnTravel == null)
            {
                trans.Remove(ExecutionInstanceTransition.StopReturnTravel);
                trans.Remove(ExecutionInstanceTransition.StartReturnTravel);
            }
            else
            {
                if (CurrentWorkTask.MobileWorkOrder.ReturnTravel == MobileReturnTravel.Start)
                    trans.Remove(ExecutionInstanceTransition.StartReturnTravel);
                if (CurrentWorkTask.MobileWorkOrder.ReturnTravel == MobileReturnTravel.Finish)
                    trans.Remove(ExecutionInstanceTransition.StopReturnTravel);
            }
            // Nothing is awaited here; Task.FromResult only fits the async signature.
            return await Task.FromResult(trans);
        }

        /// <summary>
        /// Only Return does anything: it sets KeepReturn to Keep and reports success. Every other
        /// transition returns false and leaves the work order unchanged.
        /// </summary>
        public override bool ChangeState(ExecutionInstanceTransition newState, string user)
        {
            if (newState == ExecutionInstanceTransition.Return)
            {
                CurrentWorkTask.MobileWorkOrder.KeepReturn = MobileKeepReturn.Keep;
                return true;
            }
            return false;
        }

        public override async Task<bool> AfterStateChangeAsync(IEiStateBase oldState, ExecutionInstanceTransitionOptions options)
        {
            // The finish time is written only when an execution instance exists and has no finish
            // yet, so later transitions keep the first value. It uses the device's local time.
            if (CurrentWorkTask.JtExecutionInstance != null)
            {
                if (CurrentWorkTask.JtExecutionInstance.AssignmentFinish == null)
                {
                    UpdateHandler.Attach(CurrentWorkTask.JtExecutionInstance);
                    CurrentWorkTask.JtExecutionInstance.AssignmentFinish = System.DateTime.Now;
                    await UpdateHandler.SubmitChangesAsync();
                }
            }

            // Return stops here, after the finish-time step and before any work-order or wizard
            // handling.
            if (options.Transition == ExecutionInstanceTransition.Return)
            {
                ReturnToPreviousScreen();
                return true;
            }

            if (CurrentWorkTask.MobileWorkOrder != null && options.Transition.IsIn(ExecutionInstanceTransition.StartReturnTravel, ExecutionInstanceTransition.StopReturnTravel) && IsWorkflowActionAllowed("RETURN_TRAVEL_TIME_RECORDS"))
            {
                // The new value is the opposite of the current one: Start becomes Finish, and
                // anything else, including null, becomes Start.
                await ExecutionInstanceHandler.StopStartReturnTravel(CurrentWorkTask, CurrentWorkTask.MobileWorkOrder.ReturnTravel == MobileReturnTravel.Start ? MobileReturnTravel.Finish : MobileReturnTravel.Start);
                return true;
            }

            // Reached for every other transition, including a travel transition whose branch above
            // was blocked by a missing work order or by the workflow.
            var keepWaAfterCompletion = IsWorkflowActionAllowed("KEEP_WA_AFTER_COMPLETION");
            var dialogs = new List<DialogParam>();
            // When keeping is not allowed the work order is changed; the signature step is added
            // when keeping is allowed or a visit chain follows on.
            if (!keepWaAfterCompletion)
                await ExecutionInstanceHandler.ChangeMobileWorkOrderOnReturn(CurrentWorkTask, true, false, false);
            if (keepWaAfterCompletion || (CurrentWorkTask.HasVisitChain && CurrentWorkTask.JtExecutionInstance.FollowOn.IsTrue()))
                dialogs.Add(new DialogParam() { StepType = WizardStepType.CustomerSignature, WorkTask = CurrentWorkTask, Parameter = options, CantStepBack = true });

            // The wizard's result is returned whether or not a signature step was added.
            return await WizardDialogService.OpenDialog(dialogs);
        }

        /// <summary>
        /// Goes back when the navigation stack allows it, otherwise opens the execution instance
        /// list with a null argument.
        /// </summary>
        private void ReturnToPreviousScreen()
        {
            if (NavigationService.CanGoBack())
                NavigationService.GoBack();
            else
                NavigationService.NavigateToExecutionInstanceList(null);
        }
    }
}
