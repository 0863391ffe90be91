/*
 * Loads the questionnaire button control's XAML only; its bindings use the DataContext passed down
 * by its parent.
 */
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls
{
    public sealed partial class ButtonUserControl : UserControl
    {
        public ButtonUserControl()
        {
            this.InitializeComponent();
        }
    }
}
