namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    /// <summary>
    /// The values follow declaration order, from ReportInStep 0 to CancelTaskStep 24.
    /// </summary>
    public enum WizardStepType
    {
        ReportInStep,
        ReportView,
        CustomerSignature,
        EngineerSignature,
        ReportInFindKeepDialog,
        HoldSuspendReject,
        SeparateRevisit,
        CompleteBeforeQuestionnaire,
        CompleteAfterQuestionnaire,
        InStepQuestionnaire,
        MaterialIssue,
        MaterialUnIssue,
        MaterialDetailsOnValidationError,
        MeasurementNote,
        CompleteWorkOrder,
        ParentChildWorkOrder,
        OperationOnHold,
        OperationCancel,
        OperationComplete,
        MeasurementMeterSetup,
        MeasurementMeterRollover,
        UnplannedOutgoingStockForReciever,
        UnplannedIncomingStockFormReciever,
        ErrorMessage,
        CancelTaskStep,
    }
}
