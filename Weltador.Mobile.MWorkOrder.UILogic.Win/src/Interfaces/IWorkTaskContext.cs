/*
 * Shared selection of the current work task and execution instance. Select calls set the
 * selection, and ClearSelection resets it. Its identifiers are nullable so they can be unset.
 * State changes go through the selectable transitions, and WorkTaskChanged reports changes to
 * listeners.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IWorkTaskContext
    {
        event EventHandler<WorkTaskChangedEventArgs> WorkTaskChanged;

        long? ExecutionInstanceSeq { get; }
        long? TaskSeq { get; }
        long? WoNo { get; }
        long? MobileWorkOrderSeq { get; }
        WorkTask WorkTask { get; }

        bool IsWorkAssignmentEditable { get; }

        /// <summary>
        /// The execution instance sequence may be null, while the task and work order sequences are
        /// required.
        /// </summary>
        Task<bool> SelectExecutionInstance(long? executionInstanceSeq, long taskSeq, long mobileWorkOrderSeq);

        Task<bool> SelectTask(long mobileWorkOrderSeq, long taskSeq);

        void ClearSelection();

        IEnumerable<ExecutionInstanceTransition> SelectableTransitions { get; }

        /// <summary>
        /// Expects a transition from SelectableTransitions and reports success as a bool.
        /// </summary>
        Task<bool> ChangeStateAsync(ExecutionInstanceTransition transition);

        Task NotifyExecutionInstanceDetailsChanged();
    }
}
