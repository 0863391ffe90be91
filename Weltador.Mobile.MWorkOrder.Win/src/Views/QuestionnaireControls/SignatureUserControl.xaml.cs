/*
 * Loads the signature control's XAML, then labels its clear button from the localised resources,
 * which needs the button that InitializeComponent creates.
 */
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls
{
    public sealed partial class SignatureUserControl : UserControl
    {
        public SignatureUserControl()
        {
            this.InitializeComponent();
            ClearButton.Content = Localisation.Properties.Resources.ClearSignature;
        }
    }
}
