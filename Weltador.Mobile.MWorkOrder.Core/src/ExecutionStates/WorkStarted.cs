/*
 * Defines how an execution instance behaves once work has started: which transitions can be
 * chosen, which actions are offered, which wizard steps run before a change, and which start times
 * are stamped after it. GetFilteredTransitions narrows SelectableTransitions using the hold state
 * and the workflow-action settings. BeforeStateChangeAsync builds the wizard for the chosen
 * transition. ChangeState writes the new Objstate or the hold flag, and AfterStateChangeAsync
 * records start times and submits them. All of these members share CurrentWorkTask from the base
 * class, so a value one of them writes is what the next one reads.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using System.Linq;
using Resources = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources;

namespace Weltador.Mobile.MWorkOrder.Core.ExecutionStates
{
	/// <summary>
	/// State object for a work task whose execution instance has started work. The work task passed
	/// to the constructor goes to EiStateBase, which exposes it as CurrentWorkTask.
	/// </summary>
	public class WorkStarted : EiStateBase
	{
		public WorkStarted(WorkTask wt)
			: base(wt)
		{

		}

		/// <summary>
		/// Maps a transition onto the work task. The four finishing transitions overwrite Objstate
		/// on JtExecutionInstance. OnHold and OffHold leave Objstate as it is and only set the
		/// OnHold flag on MobileWorkOrder.
		/// </summary>
		public override bool ChangeState(Data.Enumerations.ExecutionInstanceTransition newState, string user)
		{
			switch (newState)
			{
				case ExecutionInstanceTransition.Cancel:
					CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Cancelled;
					return true;

				case ExecutionInstanceTransition.Pending:
					CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Pendingcompletion;
					return true;

				case ExecutionInstanceTransition.Incomplete:
					CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Incompleted;
					return true;

				case ExecutionInstanceTransition.Complete:
					CurrentWorkTask.JtExecutionInstance.Objstate = JtExecutionInstanceStates.Completed;
					return true;

				// Holding is kept outside Objstate, so the instance keeps its current state while
				// the flag is set.
				case ExecutionInstanceTransition.OnHold:
					CurrentWorkTask.MobileWorkOrder.OnHold = FndBoolean.True;
					return true;

				case ExecutionInstanceTransition.OffHold:
					CurrentWorkTask.MobileWorkOrder.OnHold = FndBoolean.False;
					return true;
			}

			// Reached for any transition without a case above; the work task is left unchanged.
			return false;
		}

		public override IEnumerable<ExecutionInstanceTransition> SelectableTransitions
		{
			get
			{
				// A new list is built on every get, so GetFilteredTransitions can remove items
				// from its own copy without affecting later reads. The order of this list is the
				// order the filtered result keeps.
				var list = new System.Collections.Generic.List<ExecutionInstanceTransition>();
                list.Add(ExecutionInstanceTransition.OffHold);
                list.Add(ExecutionInstanceTransition.Pending);
                list.Add(ExecutionInstanceTransition.Complete);
                list.Add(ExecutionInstanceTransition.Incomplete);
                list.Add(ExecutionInstanceTransition.OnHold);
				return list;
			}
		}

		public async override Task<IEnumerable<ExecutionInstanceTransition>> GetFilteredTransitions()
		{
			var trans = SelectableTransitions.ToList();
			// While the task is on hold, only OffHold survives this step; otherwise OffHold is
			// dropped. The two groups therefore never appear together.
			if (CurrentWorkTask.IsOnHold)
			{
				trans.Remove(ExecutionInstanceTransition.Cancel);
				trans.Remove(ExecutionInstanceTransition.Pending);
				trans.Remove(ExecutionInstanceTransition.Complete);
				trans.Remove(ExecutionInstanceTransition.Incomplete);
				trans.Remove(ExecutionInstanceTransition.OnHold);
			}
			else
			{
				trans.Remove(ExecutionInstanceTransition.OffHold);
			}

			// OffHold stays only if the task is on hold, ONHOLD is allowed and
			// LimitMultipleActiveWAs returns false. The || chain stops early, so
			// LimitMultipleActiveWAs is awaited only when the first two pass. Example: a task on
			// hold, with ONHOLD allowed and the limit false, gives just [OffHold]. A task not on
			// hold, with every action allowed, gives [Pending, Complete, Incomplete, OnHold].
			if (!CurrentWorkTask.IsOnHold || IsWorkflowActionAllowed("ONHOLD") == false || await LimitMultipleActiveWAs())
			{
				trans.Remove(ExecutionInstanceTransition.OffHold);
			}

			// Pending is gated by the STOP_TIME action, so it is what this state offers as
			// stopping time.
			if (!IsWorkflowActionAllowed("STOP_TIME"))
			{
				trans.Remove(ExecutionInstanceTransition.Pending);
			}

			// ONHOLD gates both directions: it removed OffHold above and removes OnHold here. No
			// gate in this method applies to Complete, so it stays whenever the task is not on
			// hold.
			if (!IsWorkflowActionAllowed("ONHOLD"))
			{
				trans.Remove(ExecutionInstanceTransition.OnHold);
			}

			if (!IsWorkflowActionAllowed("INCOMPLETE"))
			{
				trans.Remove(ExecutionInstanceTransition.Incomplete);
			}

			return trans;
		}

		/// <summary>
		/// Builds the full action list in a fixed order, then keeps only the actions that
		/// Permissions.CanUseExecutionInstanceAction accepts.
		/// </summary>
		public override IEnumerable<ExecutionInstanceActionType> GetExecutionInstanceActions()
		{
			var list = new System.Collections.Generic.List<ExecutionInstanceActionType>();
      	list.Add(ExecutionInstanceActionType.AddNote); 
      	list.Add(ExecutionInstanceActionType.Reporting); 
      	list.Add(ExecutionInstanceActionType.EditWorkAssignment); 
      	list.Add(ExecutionInstanceActionType.ReportArrival); 
      	list.Add(ExecutionInstanceActionType.AdHocReport); 
            // Reject is left out for pool work tasks, whether IsPool or IsPoolKeep is set.
            if (!CurrentWorkTask.IsPool && !CurrentWorkTask.IsPoolKeep) {
      		      list.Add(ExecutionInstanceActionType.Reject);  
            }
      	list.Add(ExecutionInstanceActionType.Transfer); 
      	list.Add(ExecutionInstanceActionType.ScheduleReport); 
      	list.Add(ExecutionInstanceActionType.Supervision); 
      	list.Add(ExecutionInstanceActionType.AdvancedRegistration); 
      	list.Add(ExecutionInstanceActionType.Time); 
      	list.Add(ExecutionInstanceActionType.CompleteWholeJob); 
      	list.Add(ExecutionInstanceActionType.Measures); 
      	list.Add(ExecutionInstanceActionType.DocumentManagement); 
      	list.Add(ExecutionInstanceActionType.EditAdvancedRegistration);
      	// Where is lazy, so the permission checks run each time the result is enumerated, not when
      	// this method returns.
      	return list.Where(x => Permissions.CanUseExecutionInstanceAction(x));
		}

		/// <summary>
		/// Builds the wizard steps for the requested transition and returns the bool result of
		/// WizardDialogService.OpenDialog for that list.
		/// </summary>
		public async override Task<bool> BeforeStateChangeAsync(ExecutionInstanceTransitionOptions options)
		{
			var dialogs = new System.Collections.Generic.List<DialogParam>();
			if (options.Transition.IsIn(ExecutionInstanceTransition.Complete))
			{
                dialogs.Add(new DialogParam { StepType = WizardStepType.SessionInfo, WorkTask = CurrentWorkTask, Parameter = options });
			}
			// OnHold, Cancel and Incomplete get HoldSuspendReject before Confirm. Pending and
			// OffHold get no step here and reach only the Confirm step below.
			if (options.Transition == ExecutionInstanceTransition.OnHold || options.Transition == ExecutionInstanceTransition.Cancel || options.Transition == ExecutionInstanceTransition.Incomplete)
			{
				dialogs.Add(new DialogParam { StepType = WizardStepType.HoldSuspendReject, WorkTask = CurrentWorkTask, Parameter = options });
			}

			// Complete skips Confirm. Its steps are SessionInfo, ReportInStep, CustomerSignature,
			// UserAllowedSite and EngineerSignature, in that order. UserAllowedSite is always
			// added; the report and signature steps each depend on their workflow action.
			if (options.Transition != ExecutionInstanceTransition.Complete)
			{
				dialogs.Add(new DialogParam { StepType = WizardStepType.Confirm, WorkTask = CurrentWorkTask, Parameter = options });
			}

			if (options.Transition == ExecutionInstanceTransition.Complete)
			{
				if (IsWorkflowActionAllowed("REPORT_IN_TASK"))
				{
					dialogs.Add(new DialogParam { StepType = WizardStepType.ReportInStep, WorkTask = CurrentWorkTask, Parameter = options });
				}
				if (IsWorkflowActionAllowed("CUSTOMER_SIGNATURE"))
				{
					dialogs.Add(new DialogParam { StepType = WizardStepType.CustomerSignature, WorkTask = CurrentWorkTask, Parameter = options });
				}

				dialogs.Add(new DialogParam { StepType = WizardStepType.UserAllowedSite, WorkTask = CurrentWorkTask, Parameter = options });

				if (IsWorkflowActionAllowed("ENGINEER_SIGNATURE"))
				{
					dialogs.Add(new DialogParam { StepType = WizardStepType.EngineerSignature, WorkTask = CurrentWorkTask, Parameter = options });
				}

				// Each mandatory check that fails clears every queued step and puts a single
				// ErrorMessage step in their place. A later failure clears the list again, so only
				// the last failing check in this order is shown: RETURNS, PICTURES, TIME, EFORMS,
				// EXPENSES, MATERIALS, DOCUMENT_ATTACHMENTS. Example: if pictures and materials
				// are both missing, only the materials message appears. The && stops early, so
				// each Has* query is awaited only for mandatory actions.
				var fieldIsMandatory = IsWorkflowActionMandatory("RETURNS");
				if (fieldIsMandatory && !await HasReturns())
				{
					dialogs.Clear();
					dialogs.Add(new DialogParam { StepType = WizardStepType.ErrorMessage, WorkTask = CurrentWorkTask, Parameter = Resources.WorkflowValidationReturns });
				}

				fieldIsMandatory = IsWorkflowActionMandatory("PICTURES");
				if (fieldIsMandatory && !await HasPictures())
				{
					dialogs.Clear();
					dialogs.Add(new DialogParam { StepType = WizardStepType.ErrorMessage, WorkTask = CurrentWorkTask, Parameter = Resources.WorkflowValidationPictures });
				}

				// Time records are required only when TIME is mandatory and AUTO_TIME_RECORDS is
				// not allowed.
				fieldIsMandatory = IsWorkflowActionMandatory("TIME") && !IsWorkflowActionAllowed("AUTO_TIME_RECORDS");
				if (fieldIsMandatory && !await HasTimings())
				{
					dialogs.Clear();
					dialogs.Add(new DialogParam { StepType = WizardStepType.ErrorMessage, WorkTask = CurrentWorkTask, Parameter = Resources.WorkflowValidationTimings });
				}

				fieldIsMandatory = IsWorkflowActionMandatory("EFORMS");
				if (fieldIsMandatory && !await HasEFormAnswers())
				{
					dialogs.Clear();
					dialogs.Add(new DialogParam { StepType = WizardStepType.ErrorMessage, WorkTask = CurrentWorkTask, Parameter = Resources.WorkflowValidationEform });
				}

				fieldIsMandatory = IsWorkflowActionMandatory("EXPENSES");
				if (fieldIsMandatory && !await HasExpenses())
				{
					dialogs.Clear();
					dialogs.Add(new DialogParam { StepType = WizardStepType.ErrorMessage, WorkTask = CurrentWorkTask, Parameter = Resources.WorkflowValidationExpenses });
				}

				fieldIsMandatory = IsWorkflowActionMandatory("MATERIALS");
				if (fieldIsMandatory && !await HasMaterials())
				{
					dialogs.Clear();
					dialogs.Add(new DialogParam { StepType = WizardStepType.ErrorMessage, WorkTask = CurrentWorkTask, Parameter = Resources.WorkflowValidationMaterials });
				}

				fieldIsMandatory = IsWorkflowActionMandatory("DOCUMENT_ATTACHMENTS");
				if (fieldIsMandatory && !await HasDocuments())
				{
					dialogs.Clear();
					dialogs.Add(new DialogParam { StepType = WizardStepType.ErrorMessage, WorkTask = CurrentWorkTask, Parameter = Resources.WorkflowValidationDocuments });
				}
			}
			return await WizardDialogService.OpenDialog(dialogs);
		}

		/// <summary>
		/// Stamps start times once after entering this state, then calls the base implementation.
		/// The base call runs whether or not any stamping happened.
		/// </summary>
		public async override Task<bool> AfterStateChangeAsync(IEiStateBase oldState, ExecutionInstanceTransitionOptions options)
		{
			// Both the execution instance and the task row must exist. If either is null, no
			// timestamps are written and nothing is submitted here.
			if (CurrentWorkTask.JtExecutionInstance != null && CurrentWorkTask.JtTask != null)
			{
				// The instance is attached before its fields are set, and the single
				// SubmitChangesAsync at the end covers both stamps.
				UpdateHandler.Attach(CurrentWorkTask.JtExecutionInstance);
				// WorkStart is left alone when the old state was Pendingcompletion. It is never
				// overwritten once it has a value, so the first start time is kept.
				if (oldState.CurrentState != JtExecutionInstanceStates.Pendingcompletion)
				{
					if (!CurrentWorkTask.JtExecutionInstance.WorkStart.HasValue)
					{
						CurrentWorkTask.JtExecutionInstance.WorkStart = System.DateTime.Now;
					}
				}

				// AssignmentStart follows the same rule, skipped when the old state was Assigned.
				// Both stamps use DateTime.Now, the device's local time.
				if (oldState.CurrentState != JtExecutionInstanceStates.Assigned)
				{
					if (!CurrentWorkTask.JtExecutionInstance.AssignmentStart.HasValue)
					{
						CurrentWorkTask.JtExecutionInstance.AssignmentStart = System.DateTime.Now;
					}
				}
				await UpdateHandler.SubmitChangesAsync();
			}
			return await base.AfterStateChangeAsync(oldState, options);
		}
	}
}
