/*
 * An object action panel whose DataContext is the questionnaire view model resolved by interface,
 * set before the XAML loads so bindings find it.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails
{
    public sealed partial class ObjectQuestionnaire : UILogic.Win.BaseClasses.ObjectActionView
    {
        public ObjectQuestionnaire()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IObjectQuestionnaireViewModel>();
            this.InitializeComponent();
        }
    }
}
