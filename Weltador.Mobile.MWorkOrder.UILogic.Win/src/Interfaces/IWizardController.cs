/*
 * Opens wizard dialogs and surveys asynchronously. Survey results come back as SurveyResult,
 * either for one survey id or for every survey at an entry point.
 */
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Utility;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IWizardController
    {
        /// <summary>
        /// cancelText is optional and defaults to null.
        /// </summary>
        Task<bool> OpenWizardDialog(NavigationList<NavigationOption> stepItems, string cancelText = null);
        Task<SurveyResult> OpenSurveyAsync(SurveyEntryPoint entryPoint, string surveyId);
        Task<SurveyResult> OpenSurveysAsync(SurveyEntryPoint entryPoint);
    }
}
