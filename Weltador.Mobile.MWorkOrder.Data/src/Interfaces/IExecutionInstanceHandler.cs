using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;

namespace Weltador.Mobile.MWorkOrder.Data.Interfaces
{
  /// <summary>
  /// Specialized handler to manage all job state transitions
  /// The Block Diagram is found in MWorkOrder/Data/Models/WorkTask.cs
  /// </summary>
  public interface IExecutionInstanceHandler
  {
    /// <summary>
    /// Check transitions and return async list
    /// </summary>
    /// <param name="mobileWorkOrderSeq">The seq of the MobileWorkOrder</param>
    /// <returns>List of transitions, enabled and disabled</returns>
    Task<IEnumerable<ExecutionInstanceTransition>> GetSelectableTransitionsAsync(long? mobileWorkOrderSeq);

    /// <summary>
    /// Check transitions and return async list
    /// </summary>
    /// <param name="wt">The work task</param>
    /// <returns>List of transitions, enabled and disabled</returns>
    Task<IEnumerable<ExecutionInstanceTransition>> GetSelectableTransitionsAsync(WorkTask wt);

    /// <summary>
    /// Executes a transition on a {@link WorkTask} object.<br>
    /// If subsequent tasks should also transition, then isAutoTransition should be true.
    /// 
    /// </summary>
    /// <param name="mobileWorkOrderSeq">The seq of the MobileWorkOrder</param>
    /// <param name="options">The options to use for the state change. If null, it will be created</param>
    /// <param name="isAutoTransition">True if the successor should be automatically transition. This must be single-threaded.</param>
    /// <param name="isAutoTimeRecord">True if the Activity Timer has a value which is used as the reported time</param>
    /// <param name="restoreAssignmentStarted">The time to return Assignment Started to if we have to undo the current transition</param>
    /// <param name="restoreWorkStarted">The time to return Work Started to if we have to undo the current transition</param>
    /// <param name="restoreAssignmentFinished">The time to return Assignment Finished to if we have to undo the current transition</param>
    /// <param name="restoreWorkFinished">The time to return Work Finished tio if we have to undo the current transition</param>
    /// <returns>True if and only iff successful - all EIs and journals executed OK, and if it was an autoTransition then all successors are OK</returns>
    Task<bool> TransitionWorkTaskAsync(
      long mobileWorkOrderSeq,
      ExecutionInstanceTransitionOptions options,
      bool isAutoTransition = false,
      bool isAutoTimeRecord = false,
      DateTime? restoreAssignmentStarted = null,
      DateTime? restoreWorkStarted = null,
      DateTime? restoreAssignmentFinished = null,
      DateTime? restoreWorkFinished = null);

    /// <summary>
    /// Executes a transition on a {@link WorkTask} object.<br>
    /// If subsequent tasks should also transition, then isAutoTransition should be true.
    /// 
    /// </summary>
    /// <param name="workTask">Set the MobileWorkOrder in the workTask to null to avoid merge conflicts in the local DB, in case the application is on the way to being closed</param>
    /// <param name="options">The options to use for the state change. If null, it will be created</param>
    /// <param name="isAutoTransition">True if the successor should be automatically transition. This must be single-threaded.</param>
    /// <param name="isAutoTimeRecord">True if the Activity Timer has a value which is used as the reported time</param>
    /// <param name="restoreAssignmentStarted">The time to return Assignment Started to if we have to undo the current transition</param>
    /// <param name="restoreWorkStarted">The time to return Work Started to if we have to undo the current transition</param>
    /// <param name="restoreAssignmentFinished">The time to return Assignment Finished to if we have to undo the current transition</param>
    /// <param name="restoreWorkFinished">The time to return Work Finished tio if we have to undo the current transition</param>
    /// <returns>True if and only iff successful - all EIs and journals executed OK, and if it was an autoTransition then all successors are OK</returns>
    Task<bool> TransitionWorkTaskAsync(
      WorkTask workTask,
      ExecutionInstanceTransitionOptions options,
      bool isAutoTransition = false,
      bool isAutoTimeRecord = false,
      DateTime? restoreAssignmentStarted = null,
      DateTime? restoreWorkStarted = null,
      DateTime? restoreAssignmentFinished = null,
      DateTime? restoreWorkFinished = null);

    /// <summary>
    /// Async overload that looks the task up by its mobile work order seq; the WorkTask overload
    /// below returns its list synchronously even though its name ends in Async.
    /// </summary>
    Task<IEnumerable<ExecutionInstanceActionType>> GetExecutionInstanceActionsAsync(long mobileWorkOrderSeq);

    /// <summary>
    /// Get the Execution Instance states that are permissible for the Current state and Transtion.
    /// The filteredEIActionTypes (see the GetFilteredExecutionInstanceActions) list is used to filter the list. 
    /// </summary>
    /// <param name="wt">The work task</param>
    /// <returns>The list of ExecutionInstance Actions that are permissible for the Current state and Transtion</returns>
    IEnumerable<ExecutionInstanceActionType> GetExecutionInstanceActionsAsync(WorkTask wt);

    /// <summary>
    /// Check to see if it's an In house Job or External Assignment
    /// </summary>
    Task<bool> HasWorkflowConfiguration(JtTaskRow jtTask);

    /// <summary>
    /// Prepare a pool task, i.e a work task - new technician.
    ///
    /// This will create a ToDo and MobileWorkOrder and Protocol if the job is a Management Report.
    /// </summary>
    /// <param name="transition">The transition to use with the pool task</param>
    /// <param name="workTask">The specified work task</param>
    /// <returns>
    /// If the WorkOrder is a Default(Management) Report returns true. And the Todo/Protocol (or whatever is configured) is executed to move the job to the new technician.
    /// If the WorkOrer is an In House Job then returns false. The ToDo/Protocol/Cancel is handled here.
    /// </returns>
    Task<WorkTask> PreparePoolTask(
      ExecutionInstanceTransition transition,
      WorkTask workTask);

    /// <summary>
    /// This is normally used in the "confirm Pool task" EI. It does the migration of the base DB tables from the server to the client.
    /// Each base DB entity has a timestamp from the server. These are mapped to the parent seq numbers and stored on the MobileWorkOrder as we traverse
    /// the version history. When the user switches to the pool task and the MobileWorkOrder record from the server is confirmed then we 
    /// create Mobile Execution instances in the client to mirror the state of the older tasks. E,g cancelled tasks cannot be cloned into a new Execution
    /// instance. Instead what we have to do is create the new Mobile EI and then mirror the same processing it had - i.e allocate the Operations and
    /// materials if there were any.
    /// </summary>
    Task<PoolTaskKey> CreateNewExecutionInstanceForPoolTask(
      MobileWorkOrderRow mobileWorkOrder,
      JtTaskRow taskRow);
    
    /// <summary>
    /// Destroy all versions of WorkTask locally that are in a pool, and except for the specified one..
    /// This is done after a re-plan for Touting or Incomplete job cancellation.
    /// Also after a Preview Token has passed "the test" to see if there are valid transitions. This is used
    /// to roll back the destination WorkTask if all followup transitions have failed.
    /// </summary>
    /// <param name="mobileWorkOrder">The Mobile Work Order to destroy what we can of</param>
    /// <returns>True or false depending on whether it was successful</returns>
    Task<bool> RemovePoolTask(MobileWorkOrderRow mobileWorkOrder);

    /// <summary>
    /// Create mobile execution instances from a EI record, most likely created offline, 
    /// linking up all EI's from the last preTask(>=Assigned).
    /// </summary>
    /// <param name="isTaskKeep">Is this a task keep transition? returning from reconfirm?</param>
    /// <param name="keepReturn">When parsing JtTask entries remove this the confirm and assign dates</param>
    /// <param name="state">E.g cancelled or confirmed</param>
    Task<bool> CreateExecutionInstance(
      JtExecutionInstanceRow executionInstance,
      bool isTaskKeep = false,
      MobileKeepReturn? keepReturn = null,
      JtExecutionInstanceStates? state = JtExecutionInstanceStates.Accepted);

    /// <summary>
    /// Used on the Mananged Job Protocol after confirming that "I AM ON ROUTE".
    /// We need to switch the main EI which will be "ExecutionInstanceTravelFrom"
    /// to "stopped", rather than create a new EI for the return transitions - reconfirm and reassign.
    /// Or actually "starting".
    /// This will update the Task accordingly.......so that we need to get the stopTravel Road job.
    /// And start the Road Job travel timer.
    /// </summary>
    /// <param name="startStopTravel">Start travel time counter in the specific Road Transporttask line</param>
    Task<bool> ChangeMobileWorkOrderOnReturn(
      WorkTask workTask,
      bool isReturn,
      bool removePoolKeepTask,
      bool startStopTravel);

    /// <summary>
    /// Show diaog for OnHold Reason.
    /// </summary>
    Task<bool> ShowOnHoldReasonDialog();


    /// <summary>
    /// Selects the latest workTask by id seq.
    ///
    /// Should only use under certain circumstances, where version history should be disregarded (as in replanning).
    /// </summary>
    /// <param name="wtKey">The key fot he worktask</param>
    /// <returns>A worktask or NULL if none found</returns>
    Task<WorkTask> GetWorkTaskByKey(WorkTaskKey wtKey);

    /// <summary>
    /// Returns whether the current work task originated from a Pool Keep Task or not.
    /// </summary>
    Task<bool> IsFromPoolKeepTask(WorkTask workTask);

    /// <summary>
    /// Saves an accepted Work Assignment and checks preconfigured
    /// rules to see if an Estimated Work Assignment should be generated also
    /// or if the Accepted Work shoud procede to On route.
    ///
    /// Also verifies if OnRoute to WorkStart and Travel is allowed base on incomplete assignments.   
    /// </summary>
    /// <param name="workTask">WorkTask instance</param>
    /// <param name="timeToCompletion">
    ///   Estimated time to complete this assignment.
    ///   Value shoud be in hours. If this value is null
    ///   then the client cache is used to grab the value.
    /// </param>
    Task ProcessWorkAssignmentChain(WorkTask workTask, double? timeToCompletion = null);
    
    /// <summary>
    /// Stops or Starts the return travel in OnRoute, Wait at location or stopped by job keeper state.
    /// </summary>
    /// <param name="workTask">The specified work task</param>
    /// <param name="state">Should it be Stopped or started</param>
    /// <returns>Task</returns>
    Task StopStartReturnTravel(WorkTask workTask, MobileReturnTravel state);
  }
}
