/*
 * Eight screen kinds valued 0 for Spares to 7 for HistoricalTasks, plus aliases that reuse those
 * values and add no new ones.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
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
        HistoricalSummary = HistoricalTasks,
        // The object handler's rules, each under the screen it opens.
        OpenNewWorkTask = NewWorkOrder,
        /// <summary>
        /// OpenPlannedTasks, OpenWorkTask, RegisterSteps and HistoricalSummary all hold 7, so ==
        /// cannot tell them apart and a switch cannot list two of them as separate cases.
        /// </summary>
        OpenPlannedTasks = HistoricalTasks,
        OpenWorkTask = HistoricalTasks,
        RegisterSteps = HistoricalTasks,
        ReportSurvey = Questionnaires,
        OutstandingSurveys = Questionnaires,
        ViewTechnicalInfo = TechnicalData,
        ViewLocation = Structure,
        FindSparePart = Spares,
        ShowCommissioning = Measurements
    }
}
