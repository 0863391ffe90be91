/*
 * Contract shared by question controls: the bound question, visibility, loading, answer acceptance
 * and clearing.
 */
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls;
using Windows.UI.Xaml;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IQuestionBase
    {
        QuestionItemViewModel QuestionItem { get; set; }


        Visibility ControlVisible { get; set; }

        bool Load();

        /// <summary>
        /// Unlike ICurrentQuestionUserControlViewModel, prompt has no default here.
        /// </summary>
        Task<bool> TryAcceptAnswer(bool skipped, bool prompt);

        bool Clear();
    }
}
