/*
 * Contract for the view model of the answered-questions list. It raises Changed with a question
 * and signals scrolling to the end of the list, optionally with selection.
 */
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IAnsweredQuestionsUserControlViewModel
    {
        List<QuestionItemViewModel> AnsweredQuestions { get; set; }
        event ChangedEventHandler Changed;
        event GotToEndEventHandler GoToEnd;
        event GotToEndEventHandler GoToEndAndSelect;
        void GoToEndOfList();
        void GoToEndAndSelectQuestion();
        void ClearSelection();
    }
}
