/*
 * Contract for the view model showing one question: load it, clear it, and try to accept an
 * answer.
 */
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface ICurrentQuestionUserControlViewModel
    {
        bool Clear();
        void LoadQuestion(QuestionItemViewModel questionVm);
        QuestionItemViewModel QuestionItem { get; }
        /// <summary>
        /// When omitted, prompt defaults to true.
        /// </summary>
        Task<bool> TryAcceptAnswer(bool skipped, bool prompt = true);
    }
}
