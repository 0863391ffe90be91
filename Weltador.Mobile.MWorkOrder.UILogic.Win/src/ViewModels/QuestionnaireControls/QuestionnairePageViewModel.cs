/*
 * Loads the surveys the data handler returns for the employee entry point and wraps each one in a
 * QuestionnaireSummary for this list page. The three overrides fill in the inherited
 * ListPageViewModel's hooks: loading builds the items, the comparison orders them by survey name,
 * and selection opens the chosen survey by its id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Framework.Profiles;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls
{
    public class QuestionnairePageViewModel : ListPageViewModel<QuestionnaireSummary>
    {
        #region Fields

        private readonly IDataHandler _dataHandler;
        private readonly IAppNavigationService _navigationService;
        #endregion

        #region Constructor

        public QuestionnairePageViewModel(IAppNavigationService navigationService, IDataHandler dataHandler, ISummaryDefController summaryDefController, ILocalProfile localProfile) :
            base(navigationService, summaryDefController, localProfile, "", "Large", "Views/SurveysList")
        {
            _dataHandler = dataHandler;
            _navigationService = navigationService;
        }

        #endregion Constructor

        protected override async Task<IEnumerable<QuestionnaireSummary>> OnLoadItems()
        {
            List<QuestionnaireSummary> summaries = new List<QuestionnaireSummary>();

            IEnumerable<MobileSurvey> questionnaires = await _dataHandler.GetSurveysAsync(SurveyEntryPoint.ForEmployee(), false);
            foreach (MobileSurvey questionnaire in questionnaires)
            {
                // Only the inner Survey of each MobileSurvey is kept; an empty result gives an
                // empty list rather than null.
                summaries.Add(new QuestionnaireSummary(questionnaire.Survey));
            }

            return summaries;
        }

        protected override void OnItemSelected(QuestionnaireSummary item)
        {
            // Navigation uses only the survey id, so the target page must look the survey up
            // again.
            _navigationService.NavigateToQuestionnaire(item.Questionnaire.SurveyId);
        }

        protected override int OnSortItem(QuestionnaireSummary a, QuestionnaireSummary b)
        {
            // The default string comparer is culture-sensitive, and a null survey name sorts
            // before any non-null name.
            return Comparer<string>.Default.Compare(a.Questionnaire.SurveyName, b.Questionnaire.SurveyName);
        }
    }
}
