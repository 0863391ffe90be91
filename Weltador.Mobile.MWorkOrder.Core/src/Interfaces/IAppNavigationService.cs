/*
 * Declares the navigation contract the core uses to move between screens. It covers going back,
 * opening a feature, and one method for each destination, each taking that destination's own
 * navigation parameter object. Synchronous routes return a bool, and the integration and survey
 * routes are asynchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.NavParams;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    public interface IAppNavigationService
    {
        /// <summary>
        /// Pairs with GoBack, so callers can check this before asking to go back.
        /// </summary>
        bool CanGoBack();

        void GoBack();

        /// <summary>
        /// Picks the destination from an AppFeatureType value instead of a parameter object.
        /// </summary>
        bool NavigateToFeature(AppFeatureType featureType);

        /// <summary>
        /// Takes the survey as a plain string, unlike the typed parameter objects of the other
        /// routes.
        /// </summary>
        bool NavigateToQuestionnaire(string survey);
        bool NavigateToPoReceipt(PoReceiptNavParam navParam);
        bool NavigateToExecutionInstanceDetail(ExecutionInstancesNavParam navParam);
        bool NavigateToExecutionInstanceList(ExecutionInstancesNavParam filter);
        bool NavigateToStockDetail(StockNavParam filter);
        bool NavigateToObjectDetail(ObjectNavParam filter);
        /// <summary>
        /// Overloaded with the next line, so new work can be opened from either a NewWorkNavParam
        /// or an ObjectNavParam.
        /// </summary>
        bool NavigateToNewWork(NewWorkNavParam navParam);
        bool NavigateToNewWork(ObjectNavParam navParam);
        bool NavigateToHistoricalTasks(HistoricalExecutionInstancesNavParam navParam);
        bool NavigateToSeparatePlanning(ExecutionInstancesNavParam navParam);
        bool NavigateToMeasurementReading(MeasurementNavParam navParam);
        bool NavigateToMaterial(MaterialsNavParam navParam);
        bool NavigateToReturn(ReturnsNavParam navParam);
        bool NavigateToExpense(TaskExpensesNavParam navParam);
        bool NavigateToPicture(PictureNavParam navParam);
        bool NavigateToPicturesList(TaskStepsNavParam parameter);
        bool NavigateToNewPicture(TaskStepsNavParam parameter);
        bool NavigateToTimeReport(TimeReportNavParam navParam);
        bool NavigateToPurchaseRequest(PurchaseRequestNavParam navParam);
        bool NavigateToDocument(DocumentNavParam navParam);
        bool NavigateToAddDocument(DocumentNavParam navParam);
        bool NavigateToDocumentList(DocumentNavParam navParam);
        bool NavigateToPoolTaskDetail(TaskNavParam navParam);
        bool NavigateToObjectMeasurementList(ObjectNavParam navParam);
        /// <summary>
        /// Takes an integration row plus a loose name-to-value dictionary instead of a typed
        /// parameter object.
        /// </summary>
        Task<bool> NavigateToIntegrationAsync(MobileIntegrationRow integration, IDictionary<string, object> parameters);
        /// <summary>
        /// Unlike the bool routes, this yields a SurveyResult to the caller.
        /// </summary>
        Task<SurveyResult> RunSurveysAsync(SurveyNavParam navParam);
    }

}
