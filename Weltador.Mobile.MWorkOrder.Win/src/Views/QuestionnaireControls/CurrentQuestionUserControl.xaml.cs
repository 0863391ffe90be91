/*
 * Loads the current question control's XAML only; it binds to the DataContext its parent passes
 * down.
 */
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls
{
    public sealed partial class CurrentQuestionUserControl : UserControl
    {
        public CurrentQuestionUserControl()
        {
            this.InitializeComponent();
        }
    }
}
