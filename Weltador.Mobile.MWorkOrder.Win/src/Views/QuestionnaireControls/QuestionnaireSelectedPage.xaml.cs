/*
 * Shows the page for a selected questionnaire; its view model comes from the resolver and is set
 * before the XAML loads, so bindings see it.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls
{
    public sealed partial class QuestionnaireSelectedPage : Page
    {
        public QuestionnaireSelectedPage()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.QuestionnaireControls.QuestionnaireSelectedPageViewModel>();
            this.InitializeComponent();
        }
    }
}
