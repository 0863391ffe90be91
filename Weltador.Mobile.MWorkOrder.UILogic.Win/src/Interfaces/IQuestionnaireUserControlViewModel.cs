/*
 * Navigation-aware questionnaire view model. It loads every survey for an entry point, or one by
 * id, and exposes wizard commands.
 */
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.UI.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IQuestionnaireUserControlViewModel : INavigationAware
    {
        void LoadSurveys(SurveyEntryPoint entryPoint);
        void LoadSurvey(SurveyEntryPoint entryPoint, string surveyId);

        IEnumerable<WizardCommand> Commands { get; }
    }
}
