using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Data.Interfaces
{
  /// <summary>
  /// Contract for one execution-instance state bound to a work task; a state runs its before hook,
  /// then ChangeState, then its after hook, and the after hook receives the previous state object.
  /// </summary>
  public interface IEiStateBase
  {
    /// <summary>
    /// This is not set in the base class.  Individual states will do this in their constructor
    /// </summary>
    WorkTask CurrentWorkTask { get;}

    /// <summary>
    /// Nullable, so callers have to handle a state that has no JtExecutionInstanceStates value.
    /// </summary>
    JtExecutionInstanceStates? CurrentState{get;}
    
    /// <summary>
    /// The pre-condition filtering has been applied so that only valid states
    /// are available depending on the current state.
    /// The state.ChangeState will update the Task in the Cache with the new State, and return true
    /// it assumes that a call to this has been made.
    /// Validation in ReadyToExecute is done pre-execution.
    /// </summary>
    /// <param name="newState">The desired state the Task should change too</param>
    bool ChangeState(ExecutionInstanceTransition newState, string user);

    /// <summary>
    /// Gets the collection of Transtions from this state, i.e. Valid dest states
    /// 
    /// If the CurrentWorkTask is NULL when this is inspected
    /// then ChanceState is likely to return false, or fail without
    /// making the State transition in the Engine
    /// </summary>
    IEnumerable<ExecutionInstanceTransition> SelectableTransitions {get;}

    /// <summary>
    /// Retrieves the filtered list of selectable transitions.
    /// </summary>
    Task<IEnumerable<ExecutionInstanceTransition>> GetFilteredTransitions();

    /// <summary>
    /// Gets a list of the permissible Instance Actions for this Transition
    /// </summary>
    IEnumerable<ExecutionInstanceActionType> GetExecutionInstanceActions();
    
    /// <summary>
    /// Gets a list of the permissible, filtered Instance Actions for this Transition
    /// </summary>
    IEnumerable<ExecutionInstanceActionType> GetFilteredExecutionInstanceActions();

    /// <summary>
    /// The pre-Condition precedes any instance actions, Sync and then ChangeState.
    ///
    /// ChangeState will execute when the user has hit the Execute button. 
    /// To do this it will perform a sequence of calls on the State.
    /// - ChangeState precondition, 
    /// - The client/EI action handlers are fired if the pre-condition is true (to do the relevant work on the client)
    /// - Before some state transitions must do additional syncs with the server.
    /// - The transition made to the new state. I.e the Task cache is updated.
    /// - The post-condition would perform things like incrementing the travel counters etc. Calling
    ///   the additional local Business services if needs be.
    /// 
    /// </summary>
    /// <param name="options">Transition Options</param>
    Task<bool> BeforeStateChangeAsync(ExecutionInstanceTransitionOptions options);

    /// <summary>
    /// The post-condition executes after all of the instance Actions have Completed, i.e. after the server and client have been synced.
    ///
    /// After that the EI's will have updated the necessary client database tables.
    /// Now we need to perform the actions that update higher order tables like the Task, or other state dependant client tables.
    /// 
    /// Here is where we can do the general State Transition logic. i.e stuff that is not EI related/specific.
    ///   e.g increment journal line increment travel time as we move around these states (which we do in the common handler)
    /// 
    /// </summary>
    /// <param name="options">Transition Options</param>
    Task<bool> AfterStateChangeAsync(IEiStateBase oldState, ExecutionInstanceTransitionOptions options);
  }
}
