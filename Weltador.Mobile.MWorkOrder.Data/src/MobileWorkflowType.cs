/*
 * Twenty-five workflow kinds, Accept 0 through McfMaterialSurvey 24; only CompletedBefore and
 * CompletedAfter carry ServerValue strings.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MobileWorkflowType
    {
        Accept,
        OnRoute,
        WaitingAtLocation,
        OnSite,
        Reject,
        OnHold,
        PendingCompletion,
        /// <summary>
        /// CompletedBefore is 7 and CompletedAfter 8; their hyphenated upper-case strings differ
        /// from the member names.
        /// </summary>
        [ServerValue("COMPLETED-BEFORE")]
        CompletedBefore,
        [ServerValue("COMPLETED-AFTER")]
        CompletedAfter,
        Incomplete,
        WorkAssignment,
        Employee,
        NewWorkOrder,
        NewTask,
        ObjectInformation,
        Child,
        AD,
        AddWorkIncident,
        Changelabor,
        CloseCompletionSurvey,
        Completion,
        ExecutionInstance,
        FormCapture,
        IncompleteCompletionSurvey,
        McfMaterialSurvey
    }
}
