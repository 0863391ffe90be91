using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.ObjectDetails
{
    /// <summary>
    /// The view model for the Object's questionnaire page
    /// </summary>
    public class ObjectQuestionnaireViewModel : ViewModelBase, IObjectQuestionnaireViewModel, INavigationAware
    {
        private readonly IDataHandler _data;
        private readonly IDetailController _detailController;
        private readonly IWizardController _wizardController;
        /// <summary>
        /// This one instance is handed out through PreviousQuestionnaire and to the detail
        /// designer, so it is refilled in place rather than replaced.
        /// </summary>
        private readonly ViewableCollection<QuestionnaireSummary> _previousQuestionnaire = new ViewableCollection<QuestionnaireSummary>();
        private ObjectNavParam _objectItem;
        private bool _isDesignerAllowed;
        private Visibility _noeForms;
        private QuestionnaireSummary _selectedPreviousQuestionnaire;
        private SummaryDef _previousQuestionnaireDetail;

        /// <summary>
        /// Command to open the Questionnaire detail designer
        /// </summary>
        public ICommand OpenPreviousQuestionnaireDetailDesignerCommand { get; private set; }

        /// <summary>
        /// Command to open a previous questionnaire
        /// </summary>
        public ICommand QuestionnaireSelectionChangedCommand { get; private set; }

        /// <summary>
        /// If the designer is allowed, this should be set to true
        /// </summary>
        public bool IsDesignerAllowed
        {
            get { return _isDesignerAllowed; }
            set
            {
                // Raises PropertyChanged only on a real change, so rebinding the same permission
                // value does not refresh the view.
                if (_isDesignerAllowed != value)
                {
                    _isDesignerAllowed = value;
                    OnPropertyChanged(() => IsDesignerAllowed);
                }
            }
        }

        /// <summary>
        /// Gets the previous questionnaires
        /// </summary>
        public ViewableCollection<QuestionnaireSummary> PreviousQuestionnaire
        {
            get { return _previousQuestionnaire; }
        }

        /// <summary>
        /// Gets or sets the Visibility for "no eforms" text
        /// </summary>
        public Visibility NoeForms
        {
            get
            {
                return _noeForms;
            }
            set
            {
                // Unlike the other setters this always raises PropertyChanged, even when the value
                // is unchanged.
                _noeForms = value;
                OnPropertyChanged(() => NoeForms);
            }
        }

        /// <summary>
        /// Gets or sets the selected previous questionnaire
        /// </summary>
        public QuestionnaireSummary SelectedPreviousQuestionnaire
        {
            get
            {
                return _selectedPreviousQuestionnaire;
            }
            set
            {
                // Reference comparison: assigning the same summary instance again raises no
                // notification.
                if (_selectedPreviousQuestionnaire != value)
                {
                    _selectedPreviousQuestionnaire = value;
                    OnPropertyChanged(() => SelectedPreviousQuestionnaire);
                }
            }
        }

        /// <summary>
        /// Gets or sets the details for the Previous Questionnaires list
        /// </summary>
        public SummaryDef PreviousQuestionnaireDetail
        {
            get
            {
                return _previousQuestionnaireDetail;
            }
            set
            {
                if (_previousQuestionnaireDetail != value)
                {
                    _previousQuestionnaireDetail = value;
                    OnPropertyChanged(() => PreviousQuestionnaireDetail);
                }
            }
        }

      /// <summary>
      /// Initialize the instance
      /// </summary>
      /// <param name="data"></param>
      /// <param name="detailController"></param>
      /// <param name="wizardController"></param>
      /// <param name="permissions"></param>
        public ObjectQuestionnaireViewModel(IDataHandler data, IDetailController detailController, IWizardController wizardController, IAppPermissions permissions)
        {
            _data = data;
            _detailController = detailController;
            _wizardController = wizardController;
            OpenPreviousQuestionnaireDetailDesignerCommand = Command.FromMethod(OpenPreviousQuestionnaireDetailDesigner);
            QuestionnaireSelectionChangedCommand = Command.FromMethod<QuestionnaireSummary>(OpenSurvey);

            // Read once at construction; a permission change while the page is alive is not
            // reflected.
            IsDesignerAllowed = permissions.CanUseDesigner();
            // Null is passed for the second argument here and in the designer call, so both refer
            // to the same detail definition.
            PreviousQuestionnaireDetail = _detailController.GetDetail(typeof(QuestionnaireSummary), null);
        }

        /// <summary>
        /// Opens the Questionnaire detail designer
        /// </summary>
        private void OpenPreviousQuestionnaireDetailDesigner()
        {
            _detailController.OpenDetailDesigner(typeof(QuestionnaireSummary), null, PreviousQuestionnaire);
        }

        /// <summary>
        /// Gets invoked when Navigating To this page
        /// </summary>
        /// <param name="e"></param>
        /// <param name="state"></param>
        public void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            // A null parameter leaves _objectItem as it was, so the list from the previous visit
            // stays on screen.
            if (e.Parameter != null)
            {
                _objectItem = NavigationParameter<ObjectNavParam>.FromNavigationParameter(e.Parameter);
                // If the parameter cannot be read as an ObjectNavParam, nothing is loaded and
                // NoeForms keeps its prior value.
                if (_objectItem != null)
                {
                    // Not awaited: navigation completes first and the list fills in later, so two
                    // quick navigations can race and the last one to finish wins.
                    LoadSurveysAsync(_objectItem.MchContract, _objectItem.MchCode);
                }
            }
        }

        /// <summary>
        /// Gets invoked when Navigating From this page
        /// </summary>
        /// <param name="e"></param>
        /// <param name="state"></param>
        public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            //do nothing
        }

        /// <summary>
        /// Opens a survey using IWizardController
        /// </summary>
        /// <param name="detail"></param>
        private async void OpenSurvey(QuestionnaireSummary detail)
        {
            // Relies on _objectItem set by OnNavigatedTo; a selection before any valid navigation
            // would throw here.
            SurveyEntryPoint entryPoint = SurveyEntryPoint.ForObject(_objectItem.MchContract, _objectItem.MchCode);
            // Runs as async void, so an exception thrown by the wizard is not returned to the
            // command.
            await _wizardController.OpenSurveyAsync(entryPoint, detail.Questionnaire.SurveyId);
        }

        /// <summary>
        /// Loads the Questionnaires asynchronously
        /// </summary>
        /// <param name="machContract"></param>
        /// <param name="machCode"></param>
        private async void LoadSurveysAsync(string machContract, string machCode)
        {
            // Load previous Questionnaires
            var entryPoint = SurveyEntryPoint.ForObject(machContract, machCode);
            // The false argument is passed unchanged to the data handler.
            var surveys = await _data.GetSurveysAsync(entryPoint, false);
            // Deferring refresh makes the clear and all adds reach the view as one update instead
            // of one per item.
            using (PreviousQuestionnaire.DeferRefresh())
            {
                // Cleared before refilling, so returning to the page replaces the list rather than
                // appending duplicates.
                PreviousQuestionnaire.Clear();
                foreach (var item in surveys)
                {
                    QuestionnaireSummary questionnaire = new QuestionnaireSummary(item.Survey);
                    PreviousQuestionnaire.Add(questionnaire);
                }
            }
            // Set after the deferred block closes, so the notice follows the final count; e.g.
            // zero surveys shows it, three collapse it.
            NoeForms = PreviousQuestionnaire.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
