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
        EForms,
        FindSparePart,
        HistoricalSummary,
        Measurement,
        OpenNewWorkTask,
        OpenPlannedTasks,
        OpenWorkTask,
        OutstandingSurveys,
        PartBreakdownStructure,
        Questionnaire,
        RegisterSteps,
        ReportSurvey,
        ShowCommissioning,
        UseEForms,
        UseMeasures,
        UseObject,
        UseServices,
        UseSpares,
        UseStructure,
        ViewLocation,
        ViewTechnicalInfo,
        Work
    }
}
