/*
 * Static helpers for a work task's execution instance. Selectable transitions and actions come
 * from the task's state object, journal rows are built by JournalHelper, and time data is updated
 * by TimeReportHelper. States and transitions are mapped to display colors. The transition color
 * reuses the state color with both flags false, so a transition shows the color of the state it
 * leads to.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    using Enumerations;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Weltador.Mobile.MWorkOrder.Data;
    using WelriVio.Data;
    using System.Threading.Tasks;
    using WelriVio.Utility;
    using Weltador.Mobile.MWorkOrder.Data.Interfaces;

    /// <summary>
    /// Helpers for execution instance transitions, logging, time reporting and state colors
    /// </summary>
    public static class ExecutionInstanceHelper
    {
        /// <summary>
        /// Get possible actions for Executioninstance
        /// </summary>
        /// <param name="wt"> The WorkTask</param>
        internal static async Task<IEnumerable<ExecutionInstanceTransition>> GetSelectableTransitions(WorkTask wt)
        {
            // Filtering is done by the task's ExecutionInstanceState object; this method adds no
            // rules of its own.
            return await wt.ExecutionInstanceState.GetFilteredTransitions();
        }

        private static bool IsRejectedStateAllowed(AppsDataContext ctx, WorkTask wt)
        {
            return ctx.CancelTaskCauses.Any();
        }


        public static void CreateLogData(AppsDataContext ctx, JtExecutionInstanceRow executionInstance,
            ExecutionInstanceTransitionOptions options, Interfaces.IUser userInfo)
        {
            var journalData = JournalHelper.CreateExecutionInstanceJournalData(ctx, executionInstance, options, userInfo);
            // The built row is not returned; it is registered on the context's journal table with
            // InsertOnSubmit.
            ctx.WorkOrderJournals.InsertOnSubmit(journalData);
        }

        public static void CreateTimeReporting(AppsDataContext ctx, WorkTask workTask,
            ExecutionInstanceTransitionOptions options, IUser userInfo, IAppPermissions permissions)
        {
            // Only the transition is forwarded from the options; the reason fields are used for
            // journals, not here.
            TimeReportHelper.UpdateTimeData(ctx, workTask, options.Transition, permissions, userInfo);            
        }

        internal static IEnumerable<ExecutionInstanceActionType> GetWorkTaskActions(WorkTask wt)
        {
            return wt.ExecutionInstanceState.GetFilteredExecutionInstanceActions();
        }

        public static UmaColor GetPoolTaskStateColor()
        {
            // Pool tasks get one fixed opaque color whatever their state.
            return UmaColor.FromArgb(0xff, 0x5c, 0x7d, 0xa3);
        }

        public static UmaColor GetExecutionInstanceStateColor(bool isAssigned, bool isToPlan, object state)
        {
            // The assignment flag wins over the state: when isAssigned is true the state is
            // ignored and only isToPlan picks between two fixed colors.
            if (isAssigned)
            {
                if (isToPlan)
                {
                    return UmaColor.FromArgb(0xff, 0xec, 0x67, 0x06);
                }
                else
                {
                    return UmaColor.FromArgb(0xff, 0x7a, 0x7a, 0x94);
                }
            }

            // The stored state enum is converted so callers may pass either enum type boxed as
            // object.
            if (state is JtExecutionInstanceStates)
            {
                state = ((JtExecutionInstanceStates)state).ToExecutionInstanceState();
            }

            // Any other input, including null or a value of another type, becomes Other and falls
            // to the default case.
            var _state = (ExecutionInstanceState?)(state as ExecutionInstanceState?) ?? ExecutionInstanceState.Other;

            switch (_state)
            {
            // WaitingAtLocation and WorkStarted share one color.
            case ExecutionInstanceState.WaitingAtLocation:
                return UmaColor.FromArgb(0xff, 0xc2, 0x00, 0x69);
            case ExecutionInstanceState.WorkStarted:
                return UmaColor.FromArgb(0xff, 0xc2, 0x00, 0x69);
            case ExecutionInstanceState.Completed:
                return UmaColor.FromArgb(0xff, 0x56, 0x1c, 0x5b);
            case ExecutionInstanceState.Assigned:
                // An Assigned state that is to be planned gets the same color as the
                // assigned-and-to-plan branch above.
                if (isToPlan)
                {
                    return UmaColor.FromArgb(0xff, 0xec, 0x67, 0x06);
                }
                else
                {
                    return UmaColor.FromArgb(0xff, 0x00, 0x70, 0xc0);
                }
            case ExecutionInstanceState.Accepted:
                return UmaColor.FromArgb(0xff, 0x96, 0xc0, 0x3a);
            case ExecutionInstanceState.OnRoute:
                return UmaColor.FromArgb(0xff, 0xf7, 0xac, 0x00);
            default:
                // Other and any state without a case get opaque white.
                return UmaColor.FromArgb(0xff, 0xff, 0xff, 0xff);
            }
        }

        public static UmaColor GetExecutionInstanceTransitionColor(ExecutionInstanceTransition transition)
        {
            var state = transition.ToExecutionInstanceState();
            if (state != ExecutionInstanceState.Other)
            {
                // Passing false twice skips the assignment branch, so only the state decides; a
                // transition mapped to Completed gets the Completed color.
                return GetExecutionInstanceStateColor(false, false, state);
            }
            // Transitions that map to no state get a fixed light grey.
            return UmaColor.FromArgb(0xff, 0xC0, 0xC0, 0xC0);
        }


    }
}
