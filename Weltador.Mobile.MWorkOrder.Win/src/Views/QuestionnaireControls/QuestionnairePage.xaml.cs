/*
 * Shows the questionnaire page, with its view model resolved and set as DataContext before
 * InitializeComponent so the first bindings find it.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls
{
    public sealed partial class QuestionnairePage : Page
    {
        public QuestionnairePage()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.QuestionnaireControls.QuestionnairePageViewModel>();
            this.InitializeComponent();
        }
    }
}
