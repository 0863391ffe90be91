/*
 * A task action panel for the task questionnaire; its view model is resolved by interface and set
 * before the XAML loads.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.TaskActions
{
    public sealed partial class Questionnaire : UILogic.Win.BaseClasses.TaskActionView
    {
        public Questionnaire()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IQuestionnaireViewModel>();
            this.InitializeComponent();
        }
    }
}
