/*
 * Loads the yes/no question control's XAML only; it binds to its inherited DataContext.
 */
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls
{
    public sealed partial class YesNoUserControl : UserControl
    {
        public YesNoUserControl()
        {
            this.InitializeComponent();
        }
    }
}
