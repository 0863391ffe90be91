namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    /// <summary>
    /// The values follow declaration order, from Spares 0 to HistoricalTasks 7.
    /// </summary>
    public enum ObjectActionType
    {
        Spares,
        TypeDesignation,
        TechnicalData,
        Measurements,
        Structure,
        Questionnaires,
        NewWorkOrder,
        HistoricalTasks,
        EForms = Questionnaires,
        HistoricalSummary = HistoricalTasks
    }
}
