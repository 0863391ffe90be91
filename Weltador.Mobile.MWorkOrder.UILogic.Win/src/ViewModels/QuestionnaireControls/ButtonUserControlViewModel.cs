/*
 * A statement question needs no input, so accepting always succeeds and loading or clearing has
 * nothing to do, each reporting success with true.
 */
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls
{
    public class ButtonUserControlViewModel : QuestionUserControlViewModel, IButtonUserControlViewModel
    {
        public override Task<bool> TryAcceptAnswer(bool skipped, bool prompt = true)
        {
            return System.Threading.Tasks.Task.FromResult(true);
        }

        public override bool Load()
        {
            return true;
        }

        public override bool Clear()
        {
            return true;
        }
    }
}
