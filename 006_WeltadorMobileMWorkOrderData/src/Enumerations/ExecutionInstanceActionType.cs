namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    /// <summary>
    /// Unknown sits in the middle at 24. A default-initialized value is Materials, not Unknown.
    /// </summary>
    public enum ExecutionInstanceActionType
    {
        Materials,
        Expenses,
        Pictures,
        DocumentManagement,
        Time,
        Questionnaires,
        PurchaseRequest,
        Journal,
        Measures,
        PoReceipts,
        NewWorkOrder,
        StopTime,
        Returns,
        Integration,
        Reporting,
        ReportInWorkOrder,
        Resources,
        ConnectedWa,
        NewTask,
        TaskSteps,
        LinkedWorkOrder,
        LinkedTasks,
        ConnectedWorkAssignments,
        EditWorkAssignment,
        /// <summary>
        /// Inserting members before this one shifts the value of Unknown and of every member after
        /// it.
        /// </summary>
        Unknown,
        ReportInTask,
        CustomerSignature,
        EngineerSignature
    }
}
