/*
 * Backs the list of previously answered questions in a questionnaire. It holds the items, keeps a
 * header text in step with whether the list has any entries, and tracks the selected item.
 * Selecting an item, either through SelectedQuestion or through QuestionSelectionChangedCommand,
 * raises Changed with a PrevousQuestionEventArgs carrying that item. GoToEndOfList and
 * GoToEndAndSelectQuestion only raise their events, so scrolling and selecting are left to
 * whatever view subscribes. ClearSelection resets the selection without raising Changed, so the
 * same item can be chosen again afterwards.
 */
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls;
using System.Linq;
using System.Collections.Generic;
using WelriVio.UI;
using WelriVio.UI.Observables;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using WelriVio.Database;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Data;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls
{
    public class AnsweredQuestionsUserControlViewModel : ViewModelBase, IAnsweredQuestionsUserControlViewModel
    {
        IDataHandler _dataHandler;
        IEventAggregator _eventAggregator;
        List<QuestionItemViewModel> _answeredQuestions;
        string _headerText;
        QuestionItemViewModel _selectedQuestion;

        public event GotToEndEventHandler GoToEnd;
        public event GotToEndEventHandler GoToEndAndSelect;
        public event ChangedEventHandler Changed;
        public Command QuestionSelectionChangedCommand { get; private set; }

        public List<QuestionItemViewModel> AnsweredQuestions
        {
            get
            {
                return _answeredQuestions;
            }
            set
            {
                // The header is recomputed on every assignment: a null or empty list shows the
                // no-previous-questions text, and any entry switches it to the previous-questions
                // heading.
                SetProperty(ref _answeredQuestions, value);

                if (_answeredQuestions != null && _answeredQuestions.Any())
                {
                    HeaderText = Localisation.Properties.Resources.PreviousQuestions;
                }
                else
                {
                    HeaderText = Localisation.Properties.Resources.NoPreviousQuestionsAnswered;
                }
            }
        }

        public string HeaderText
        {
            get
            {
                return _headerText;
            }
            set
            {
                // Null is ignored, so the header keeps its last text rather than becoming empty.
                if (value != null)
                {
                    SetProperty(ref _headerText, value);
                }
            }
        }

        public QuestionItemViewModel SelectedQuestion
        {
            get
            {
                return _selectedQuestion;
            }
            set
            {
                // Null and the item that is already selected are ignored, so re-clicking the
                // current selection raises nothing; ClearSelection is the way to reset it.
                if (value != null && _selectedQuestion != value)
                {
                    SetProperty(ref _selectedQuestion, value);
                    if (Changed != null)
                    {
                        Changed(this, new PrevousQuestionEventArgs() { QuestionItem = value });
                    }
                }
            }
        }

        public AnsweredQuestionsUserControlViewModel(IDataHandler dataHandler, IEventAggregator eventAggregator)
        {
            // Create the command, which will allow us to call the event in the Click event of the Answered Questions view.
            QuestionSelectionChangedCommand = Command.FromMethod<QuestionItemViewModel>(QuestionSelectionChanged);

            _dataHandler = dataHandler;
            _eventAggregator = eventAggregator;
            HeaderText = Localisation.Properties.Resources.NoPreviousQuestionsAnswered;
        }

        /// <summary>
        /// Called from the view's click through the command. It notifies subscribers even when the
        /// clicked item is already selected, because it does not go through the SelectedQuestion
        /// check, and it leaves SelectedQuestion unchanged.
        /// </summary>
        void QuestionSelectionChanged(QuestionItemViewModel question)
        {
            if (Changed != null)
            {
                Changed(this, new PrevousQuestionEventArgs() { QuestionItem = question });
            }
        }

        public void GoToEndOfList()
        {
            if (GoToEnd != null)
            {
                GoToEnd(this, new System.EventArgs());
            }
        }

        public void GoToEndAndSelectQuestion()
        {
            if (GoToEndAndSelect != null)
            {
                GoToEndAndSelect(this, new System.EventArgs());
            }
        }

        public void ClearSelection()
        {
            // Writes the field directly because the SelectedQuestion setter rejects null; Changed
            // is not raised here.
            SetProperty<QuestionItemViewModel>(ref _selectedQuestion, null);
        }
    }
}
