/*
 * Event arguments carrying a QuestionItem, which is set in the constructor and stays settable.
 */
using System;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public class PrevousQuestionEventArgs : EventArgs
    {
        public PrevousQuestionEventArgs(QuestionItem q)
        {
            QuestionItem = q;
        }

        public QuestionItem QuestionItem { get; set; }
    }
}
