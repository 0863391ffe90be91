/*
 * Event data carrying a single questionnaire question item view model.
 */
using System;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public class PrevousQuestionEventArgs : EventArgs
    {
        public QuestionItemViewModel QuestionItem { get; set; }
    }
}
