/*
 * Decides what a work task in the incomplete status offers, using the same action list and
 * transition set as the completed state. Transitions are filtered only by the
 * RETURN_TRAVEL_TIME_RECORDS workflow action and the ReturnTravel value. BeforeStateChangeAsync
 * runs an Incapacitated wizard step for every transition except Return. ChangeState handles only
 * Return. AfterStateChangeAsync navigates back, toggles return travel, or runs the completion
 * wizard and may then offer new work.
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
    public class InComplete : EiStateBase
    {
        public InComplete(WorkTask wt) : base(wt)
        {
        }

        /// <summary>
        /// Permission-filtered and lazily evaluated. Hotjob is added only when the task is neither
        /// pool nor pool-keep.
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
            return availableactions.Where(x => Permissions.CanUseExecutionInstanceAction(x));
        }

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
            // KeepReturn is not checked here, so Return stays offered even after ChangeState has
            // set it to Keep.
            if (!IsWorkflowActionAllowed("RETURN_TRAVEL_TIME_RECORDS"))
            {
                trans.Remove(ExecutionInstanceTransition.StopReturnTravel);
                trans.Remove(ExecutionInstanceTransition.StartReturnTravel);
            }
            // A null ReturnTravel removes both travel transitions even when the workflow allows
            // them.
            if (CurrentWorkTask.MobileWorkOrder.ReturnTravel == null)
            {
                trans.Remove(ExecutionInstanceTransition.StopReturnTravel);
                trans.Remove(ExecutionInstanceTransition.StartReturnTravel);
            }
            else
            {
                // Start leaves only StopReturnTravel and Finish leaves only StartReturnTravel.
                if (CurrentWorkTask.MobileWorkOrder.ReturnTravel == MobileReturnTravel.Start)
                    trans.Remove(ExecutionInstanceTransition.StartReturnTravel);
                if (CurrentWorkTask.MobileWorkOrder.ReturnTravel == MobileReturnTravel.Finish)
                    trans.Remove(ExecutionInstanceTransition.StopReturnTravel);
            }
            return await Task.FromResult(trans);
        }

        /// <summary>
        /// Return sets KeepReturn to Keep and reports success. Every other transition returns false
        /// and changes nothing.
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

        /// <summary>
        /// No assignment finish time is written in this state, and Return only navigates back.
        /// </summary>
        public override async Task<bool> AfterStateChangeAsync(IEiStateBase oldState, ExecutionInstanceTransitionOptions options)
        {
            if (options.Transition == ExecutionInstanceTransition.Return)
            {
                ReturnToPreviousScreen();
                return true;
            }

            if (CurrentWorkTask.MobileWorkOrder != null && options.Transition.IsIn(ExecutionInstanceTransition.StartReturnTravel, ExecutionInstanceTransition.StopReturnTravel) && IsWorkflowActionAllowed("RETURN_TRAVEL_TIME_RECORDS"))
            {
                // Start becomes Finish and anything else, including null, becomes Start. The
                // screen is then left, which the completed state does not do.
                await ExecutionInstanceHandler.StopStartReturnTravel(CurrentWorkTask, CurrentWorkTask.MobileWorkOrder.ReturnTravel == MobileReturnTravel.Start ? MobileReturnTravel.Finish : MobileReturnTravel.Start);
                ReturnToPreviousScreen();
                return true;
            }

            // Reached for every other transition. When keeping is not allowed, the work order is
            // changed first. A signature step, with no step-back lock, is added when keeping is
            // allowed or when a visit chain follows on.
            var keepWaAfterCompletion = IsWorkflowActionAllowed("KEEP_WA_AFTER_COMPLETION");
            var dialogs = new List<DialogParam>();
            if (!keepWaAfterCompletion)
                await ExecutionInstanceHandler.ChangeMobileWorkOrderOnReturn(CurrentWorkTask, true, false, false);
            if (keepWaAfterCompletion || (CurrentWorkTask.HasVisitChain && CurrentWorkTask.JtExecutionInstance.FollowOn.IsTrue()))
                dialogs.Add(new DialogParam() { StepType = WizardStepType.CustomerSignature, WorkTask = CurrentWorkTask, Parameter = options });
            var dialogResult = await WizardDialogService.OpenDialog(dialogs);
            // The new-work prompt comes only after the wizard closes and only when FollowOn is not
            // True, so a follow-on visit skips it. The wizard's result is returned whatever the
            // prompt does.
            if (CurrentWorkTask.JtExecutionInstance.FollowOn != FndBoolean.True)
                await AskToCreateNewWorkTask(false);
            return dialogResult;
        }

        /// <summary>
        /// Nothing is offered for a pool-keep task that has an execution instance. Otherwise, a
        /// mandatory NEW_WORK_ASSIGNMENT goes straight to new work, while one that is only allowed
        /// asks the user first and passes allowReturnToList on.
        /// </summary>
        private async Task AskToCreateNewWorkTask(bool allowReturnToList)
        {
            if (!CurrentWorkTask.IsPoolKeepWithExecutionInstance)
            {
                if (IsWorkflowActionMandatory("NEW_WORK_ASSIGNMENT"))
                    CommonStateMethods.NavigateToNewWork(CurrentWorkTask);
                else if (IsWorkflowActionAllowed("NEW_WORK_ASSIGNMENT"))
                    await CommonStateMethods.AskToCreateNewWorkAssignment(this, CurrentWorkTask, allowReturnToList);
            }
        }

        /// <summary>
        /// Falls back to the execution instance list when there is nothing to go back to.
        /// </summary>
        private void ReturnToPreviousScreen()
        {
            if (NavigationService.CanGoBack())
                NavigationService.GoBack();
            else
                NavigationService.NavigateToExecutionInstanceList(null);
        }

        /// <summary>
        /// Should return true or false on the basis of whether exitting from the transition is allowed or not.
        /// </summary>
        /// <param name="options">ExecutionInstanceTransitionOptions</param>
        public async override Task<bool> BeforeStateChangeAsync(ExecutionInstanceTransitionOptions options)
        {
            // For any other transition, the change goes ahead only if the Incapacitated wizard
            // step returns true.
            if (options.Transition == ExecutionInstanceTransition.Return)
                return true;

            var dialogs = new List<DialogParam>();
            dialogs.Add(new DialogParam { StepType = WizardStepType.Incapacitated, WorkTask = CurrentWorkTask, Parameter = options });
            return await WizardDialogService.OpenDialog(dialogs);
        }

    }
}
