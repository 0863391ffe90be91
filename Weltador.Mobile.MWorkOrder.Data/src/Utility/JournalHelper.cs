/*
 * Builds WorkOrderJournalRow status-change entries for execution instance transitions and for
 * cancelled task steps. For instances, old and new values are upper-case state codes taken from
 * the stored state and the requested transition. Reason code, description and note from the
 * options go into the journal text and transaction note. Each row gets a negative sequence number
 * one below the lowest negative one already in the context's journal table, so local rows count
 * down from -1. The returned row is not inserted here; ExecutionInstanceHelper.CreateLogData
 * inserts it.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    using Enumerations;
    using Models;
    using System;
    using System.Linq;
    using Interfaces;
    using Localisation.Properties;

    public static class JournalHelper
    {
        /// <summary>
        /// Creates an exeuction instance journal
        /// </summary>
        /// <param name="ctx">The Apps10 data context</param>
        /// <param name="executionInstance">The execution instance data</param>
        /// <param name="options">The options</param>
        /// <param name="userInfo">The user info data</param>
        /// <returns>A constructed journal</returns>
        public static WorkOrderJournalRow CreateExecutionInstanceJournalData(AppsDataContext ctx,
            JtExecutionInstanceRow executionInstance, ExecutionInstanceTransitionOptions options, IUser userInfo)
        {
            var newRow = new WorkOrderJournalRow
            {
                Source = WoJournalSource.MobileWorkOrder,
                ValueSource = "MobileWorkOrder",
                EventType = WoJournalEventType.StatusChange,
                OldValue = GetExecutionInstanceTransitionOldValue(options, executionInstance.Objstate),
                NewValue = GetExecutionInstanceTransitionNewValue(options, executionInstance.Objstate)
            };

            FillReasonData(options, newRow);

            // Finds the lowest negative SeqNo present. With rows at -1 and -3 this gives -3; with
            // none it gives the default, which the next steps turn into -1.
            long? minSeq = ctx.WorkOrderJournals.Where(x => x.SeqNo < 0).OrderBy(x => x.SeqNo).Select(x => x.SeqNo).FirstOrDefault();
            // The work order number comes from the task found by the instance's TaskSeq, not from
            // the instance row itself.
            newRow.WoNo = (long)ctx.GetTask(executionInstance.TaskSeq).WoNo ;
            // The journal's TaskResourceSeq holds the execution instance sequence.
            newRow.TaskResourceSeq = executionInstance.ExecutionInstanceSeq;
            newRow.TaskSeq = executionInstance.TaskSeq;
            // Read as (minSeq - 1) ?? -1: a lowest value of -3 gives -4, and a null lowest value
            // gives -1.
            newRow.SeqNo = minSeq - 1 ?? -1;
            newRow.Identity = userInfo.UserId;
            // Local time, not UTC.
            newRow.EntryDate = DateTime.Now;

            return newRow;
        }

        /// <summary>
        /// Creates a task step journal data
        /// </summary>
        public static WorkOrderJournalRow CreateTaskStepJournalData(AppsDataContext ctx, WorkTask workTask,
            CancelTaskStepOptions options, IUser userInfo)
        {
            // A cancelled step is always logged as NotDone to Cancelled using localized resource
            // texts, unlike instance journals, which use fixed upper-case codes.
            var newRow = new WorkOrderJournalRow
            {
                Source = WoJournalSource.TaskStep,
                ValueSource = "MobileWorkOrder",
                EventType = WoJournalEventType.StatusChange,
                OldValue = Resources.NotDone,
                NewValue = Resources.Cancelled
            };

            FillReasonData(options, newRow);

            long? minSeq = ctx.WorkOrderJournals.Where(x => x.SeqNo < 0).OrderBy(x => x.SeqNo).Select(x => x.SeqNo).FirstOrDefault();
            // Unlike the instance journal, the work order number is read directly from the
            // WorkTask with no task lookup.
            newRow.WoNo = workTask.WoNo;
            newRow.TaskResourceSeq = workTask.ExecutionInstanceSeq;
            newRow.TaskSeq = workTask.TaskSeq;
            newRow.SeqNo = minSeq - 1 ?? -1;
            newRow.Identity = userInfo.UserId;
            newRow.EntryDate = DateTime.Now;

            return newRow;
        }

        private static string GetExecutionInstanceTransitionOldValue(ExecutionInstanceTransitionOptions options, JtExecutionInstanceStates? executionInstanceState)
        {
            // Leaving hold always logs "OnHold" as the old value, matching the new value an OnHold
            // transition writes.
            if (options.Transition == ExecutionInstanceTransition.OffHold)
            {
                return "OnHold";
            }
            // A null state or a state without a case leaves the old value null.
            if (executionInstanceState.HasValue)
            {
                switch (executionInstanceState.Value)
                {
                    case JtExecutionInstanceStates.Assigned:
                        return "ASSIGNED";
                    case JtExecutionInstanceStates.Accepted:
                        return "ACCEPTED";
                    case JtExecutionInstanceStates.Onroute:
                        return "ONROUTE";
                    case JtExecutionInstanceStates.Waitingatlocation:
                        return "WAITINGATLOCATION";
                    case JtExecutionInstanceStates.Workstarted:
                        return "WORKSTARTED";
                    case JtExecutionInstanceStates.Pendingcompletion:
                        return "PENDINGCOMPLETION";
                    case JtExecutionInstanceStates.Incompleted:
                        return "INCOMPLETED";
                    case JtExecutionInstanceStates.Completed:
                        return "COMPLETED";
                    case JtExecutionInstanceStates.Cancelled:
                        return "CANCELLED";
                }
            }
            return null;
        }

        private static string GetExecutionInstanceTransitionNewValue(ExecutionInstanceTransitionOptions options, JtExecutionInstanceStates? executionInstanceState)
        {
            // Null options, or a transition without a case, give a null new value.
            if (options?.Transition != null)
            {
                switch (options.Transition)
                {
                    case ExecutionInstanceTransition.Accept:
                        return "ACCEPTED";
                    case ExecutionInstanceTransition.Travel:
                        return "ONROUTE";
                    case ExecutionInstanceTransition.Arrived:
                        return "WAITINGATLOCATION";
                    case ExecutionInstanceTransition.StartWork:
                        return "WORKSTARTED";
                    case ExecutionInstanceTransition.Pending:
                        return "PENDINGCOMPLETION";
                    case ExecutionInstanceTransition.Incomplete:
                        return "INCOMPLETED";
                    case ExecutionInstanceTransition.Complete:
                        return "COMPLETED";
                    case ExecutionInstanceTransition.Cancel:
                    // Cancel and Reject both log CANCELLED.
                    case ExecutionInstanceTransition.Reject:
                        return "CANCELLED";
                    case ExecutionInstanceTransition.OnHold:
                        return "OnHold";
                    case ExecutionInstanceTransition.OffHold:
                        // Leaving hold logs the instance's stored state as the new value; for
                        // example, a stored Onroute state gives "ONROUTE".
                        return GetStateString(executionInstanceState);
                    case ExecutionInstanceTransition.StartReturnTravel:
                        return "ReturnTravel";
                    case ExecutionInstanceTransition.StopReturnTravel:
                        return "StopReturnTravel";
                    case ExecutionInstanceTransition.Abort:
                        return "ABORT";
                }
            }
            return null;
        }

        private static string GetStateString(JtExecutionInstanceStates? state)
        {
            if (!state.HasValue)
                return null;

            switch (state)
            {
                case JtExecutionInstanceStates.Accepted:
                    return "ACCEPTED";
                case JtExecutionInstanceStates.Assigned:
                    return "ASSIGNED";
                case JtExecutionInstanceStates.Cancelled:
                    return "CANCELLED";
                case JtExecutionInstanceStates.Completed:
                    return "COMPLETED";
                case JtExecutionInstanceStates.Incompleted:
                    return "INCOMPLETED";
                case JtExecutionInstanceStates.Onroute:
                    return "ONROUTE";
                case JtExecutionInstanceStates.Pendingcompletion:
                    return "PENDINGCOMPLETION";
                case JtExecutionInstanceStates.Waitingatlocation:
                    return "WAITINGATLOCATION";
                case JtExecutionInstanceStates.Workstarted:
                    return "WORKSTARTED";
            }

            // Fallback for enum values without a case: the name is upper-cased with spaces
            // removed.
            return state.ToString().Replace(" ", string.Empty).ToUpper();
        }

        private static void FillReasonData(ExecutionInstanceTransitionOptions option, WorkOrderJournalRow row)
        {
            if (option == null) return;
            if (option.ReasonDescription != null)
            {
                // Code "R1" with description "Broken" gives "R1: Broken"; with a null description
                // only the code is kept, which may itself be null.
                row.JournalText = option.ReasonCode + ": " + option.ReasonDescription;
            }
            else
            {
                row.JournalText = option.ReasonCode;
            }
            // The note is copied as is, even when null.
            row.TransactionNote = option.ReasonNote;
        }

        // CANCELTASKSTEPOPTIONS
        private static void FillReasonData(CancelTaskStepOptions option, WorkOrderJournalRow row)
        {
            // The same rules as the transition overload, applied to the cancel step options.
            if (option == null) return;
            if (option.ReasonDescription != null)
            {
                row.JournalText = option.ReasonCode + ": " + option.ReasonDescription;
            }
            else
            {
                row.JournalText = option.ReasonCode;
            }
            row.TransactionNote = option.ReasonNote;
        }

    }
}
