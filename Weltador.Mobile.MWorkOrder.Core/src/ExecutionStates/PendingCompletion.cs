/*
 * Defines the pending-completion state of an execution instance, from which work can be completed,
 * marked incomplete or restarted. GetFilteredTransitions trims the three candidate transitions
 * using workflow rules. For Complete, BeforeStateChangeAsync builds a wizard of selection, report
 * and signature steps. It then checks each mandatory item and replaces the whole wizard with an
 * error step when one is missing. AfterStateChangeAsync records the finish time when the instance
 * arrives here from Workstarted.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.UI.Services;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.ExecutionStates
{
    public class PendingCompletion : EiStateBase
    {
        public PendingCompletion(WorkTask wt)
            : base(wt)
        {
   
        }

        /// <summary>
        /// Returns false for any transition not listed. StartWork moves the instance back to Workstarted,
        /// as OnRoute does.
        /// </summary>
        public override bool ChangeState(ExecutionInstanceTransition newState, string user)
        {
            switch (newState)
            {
                case ExecutionInstanceTransition.StartWork:
                    CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Workstarted;
                    return true;
                case ExecutionInstanceTransition.Incomplete:
                    CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Incompleted;
                    return true;
                case ExecutionInstanceTransition.Complete:
                    CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Completed;
                    return true;
            }

            return false;
        }

        public override IEnumerable<ExecutionInstanceTransition> SelectableTransitions
        {
            get
            {
                List<ExecutionInstanceTransition> trans = new List<ExecutionInstanceTransition>();               
                trans.Add(ExecutionInstanceTransition.Complete);
                trans.Add(ExecutionInstanceTransition.Incomplete);
                trans.Add(ExecutionInstanceTransition.StartWork);
                return trans;
            }
        }

        public override async Task<IEnumerable<ExecutionInstanceTransition>> GetFilteredTransitions()
        {
            // Complete is never removed here; only StartWork, under RESTART, and Incomplete, under
            // INCOMPLETE, depend on workflow rules.
            List<ExecutionInstanceTransition> trans = SelectableTransitions.ToList();

            if (!IsWorkflowActionAllowed("RESTART"))
                trans.Remove(ExecutionInstanceTransition.StartWork);

            if (!IsWorkflowActionAllowed("INCOMPLETE"))
                trans.Remove(ExecutionInstanceTransition.Incomplete);

            // Nothing in this method awaits, so the list is wrapped in a completed task to satisfy
            // the async signature.
            return await Task.FromResult(trans);
        }

        public override IEnumerable<ExecutionInstanceActionType> GetExecutionInstanceActions()
        {
            List<ExecutionInstanceActionType> list = new List<ExecutionInstanceActionType>();

            // This is the same action set as the on-route state without Packages. Duration again
            // depends on the task not being a pool or pool-keep task.
            list.Add(ExecutionInstanceActionType.WayPoints);
            list.Add(ExecutionInstanceActionType.Details);
            list.Add(ExecutionInstanceActionType.DocumentManagement);
            list.Add(ExecutionInstanceActionType.Notes);
            list.Add(ExecutionInstanceActionType.TaskSteps);

            if (!CurrentWorkTask.IsPool && !CurrentWorkTask.IsPoolKeep)
                list.Add(ExecutionInstanceActionType.Duration);

            list.Add(ExecutionInstanceActionType.Pictures);
            list.Add(ExecutionInstanceActionType.ServiceReports);
            list.Add(ExecutionInstanceActionType.Questionnaires);
            list.Add(ExecutionInstanceActionType.Materials);
            list.Add(ExecutionInstanceActionType.CustomerSignature);
            list.Add(ExecutionInstanceActionType.EngineerSignature);
            list.Add(ExecutionInstanceActionType.Expenses);
            list.Add(ExecutionInstanceActionType.Returns);

            return list.Where(x => Permissions.CanUseExecutionInstanceAction(x));
        }
    
        public override async Task<bool> BeforeStateChangeAsync(ExecutionInstanceTransitionOptions options)
        {
            List<DialogParam> dialogs = new List<DialogParam>();

            // Complete starts with the action selection step, and every other transition starts
            // with the form summary. For Incomplete, the hold/suspend/reject step is added after
            // that first step.
            if (options.Transition == ExecutionInstanceTransition.Complete)
                dialogs.Add(new DialogParam() { StepType = WizardStepType.SelectAction, WorkTask = CurrentWorkTask, Parameter = options });
            else
                dialogs.Add(new DialogParam() { StepType = WizardStepType.FormSummary, WorkTask = CurrentWorkTask, Parameter = options });

            if (options.Transition == ExecutionInstanceTransition.Incomplete)
                dialogs.Add(new DialogParam() { StepType = WizardStepType.HoldSuspendReject, WorkTask = CurrentWorkTask, Parameter = options });

            if (options.Transition == ExecutionInstanceTransition.Complete)
            {
                // The completion steps stay in this order: optional report-in, optional customer
                // signature, then the report view, then an optional engineer signature.
                if (IsWorkflowActionAllowed("REPORT_IN_TASK"))
                    dialogs.Add(new DialogParam() { StepType = WizardStepType.ReportInStep, WorkTask = CurrentWorkTask, Parameter = options });

                if (IsWorkflowActionAllowed("CUSTOMER_SIGNATURE"))
                    dialogs.Add(new DialogParam() { StepType = WizardStepType.CustomerSignature, WorkTask = CurrentWorkTask, Parameter = options });

                dialogs.Add(new DialogParam() { StepType = WizardStepType.ReportView, WorkTask = CurrentWorkTask, Parameter = options });

                if (IsWorkflowActionAllowed("ENGINEER_SIGNATURE"))
                    dialogs.Add(new DialogParam() { StepType = WizardStepType.EngineerSignature, WorkTask = CurrentWorkTask, Parameter = options });

                //validate mandatory steps

                //  RETURNS
                bool isValid = IsWorkflowActionMandatory("RETURNS");
                // isValid is true only when the item is mandatory and missing, which is the
                // failure case here.
                if (isValid)
                    isValid = !(await HasReturns());

                if (isValid)
                {
                    // A failed check clears every step built so far, so the wizard shows just the
                    // error message instead of any completion step.
                    dialogs.Clear();
                    dialogs.Add(new DialogParam() { StepType = WizardStepType.ErrorMessage, WorkTask = CurrentWorkTask, Parameter = Resources.WorkflowValidationReturns });
                }

                //  PICTURES
                isValid = IsWorkflowActionMandatory("PICTURES");
                // Each later check clears the list again when it fails. Only the last failing
                // check, in the order returns, pictures, eforms, expenses, materials, documents,
                // shows its message. For example, if pictures and materials are both mandatory and
                // missing, the user sees only the materials message.
                if (isValid)
                    isValid = !(await HasPictures());

                if (isValid)
                {
                    dialogs.Clear();
                    dialogs.Add(new DialogParam() { StepType = WizardStepType.ErrorMessage, WorkTask = CurrentWorkTask, Parameter = Resources.WorkflowValidationPictures });
                }

                //  EFORM
                isValid = IsWorkflowActionMandatory("EFORMS");
                if (isValid)
                    isValid = !(await HasEFormAnswers());

                if (isValid)
                {
                    dialogs.Clear();
                    dialogs.Add(new DialogParam() { StepType = WizardStepType.ErrorMessage, WorkTask = CurrentWorkTask, Parameter = Resources.WorkflowValidationEform });
                }

                //  EXPENSES
                isValid = IsWorkflowActionMandatory("EXPENSES");
                if (isValid)
                    isValid = !(await HasExpenses());

                if (isValid)
                {
                    dialogs.Clear();
                    dialogs.Add(new DialogParam() { StepType = WizardStepType.ErrorMessage, WorkTask = CurrentWorkTask, Parameter = Resources.WorkflowValidationExpenses });
                }

                //  MATERIALS
                isValid = IsWorkflowActionMandatory("MATERIALS");
                if (isValid)
                    isValid = !(await HasMaterials());

                if (isValid)
                {
                    dialogs.Clear();
                    dialogs.Add(new DialogParam() { StepType = WizardStepType.ErrorMessage, WorkTask = CurrentWorkTask, Parameter = Resources.WorkflowValidationMaterials });
                }

                //  DOCUMENT_ATTACHMENTS
                isValid = IsWorkflowActionMandatory("DOCUMENT_ATTACHMENTS");
                if (isValid)
                    isValid = !(await HasDocuments());

                if (isValid)
                {
                    dialogs.Clear();
                    dialogs.Add(new DialogParam() { StepType = WizardStepType.ErrorMessage, WorkTask = CurrentWorkTask, Parameter = Resources.WorkflowValidationDocuments });
                }
      
            }

            // The same wizard call covers both the normal steps and the single error step. Its
            // result decides whether the transition proceeds.
            return await WizardDialogService.OpenDialog(dialogs);
        }

        public override async Task<bool> AfterStateChangeAsync(IEiStateBase oldState, ExecutionInstanceTransitionOptions options)
        {
            // The finish time is stamped only when arriving from Workstarted with no finish time
            // yet, so an existing WorkFinish is never overwritten.
            if (CurrentWorkTask.JtExecutionInstance != null)
                if (oldState.CurrentState == JtExecutionInstanceStates.Workstarted)
                    if (CurrentWorkTask.JtExecutionInstance.WorkFinish == null)
                    {
                        // The row is attached before WorkFinish is set, so the update handler
                        // tracks the change that SubmitChangesAsync saves.
                        UpdateHandler.Attach<JtExecutionInstanceRow>(CurrentWorkTask.JtExecutionInstance);
                        CurrentWorkTask.JtExecutionInstance.WorkFinish = DateTime.Now;
                        await UpdateHandler.SubmitChangesAsync();
                    }

            // The base class hook runs after the timestamp is saved, and its result becomes the
            // result of this method.
            return await base.AfterStateChangeAsync(oldState, options);
        }
    }
}
