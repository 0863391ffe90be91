/*
 * Engineer signature dialog item bound to its view model from Resolver, with a localised label put
 * on its clear button.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Dialogs
{
    public sealed partial class EngineerSignatureDialogItem : UserControl
    {
        public EngineerSignatureDialogItem()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.Dialog.EngineerSignatureDialogItemViewModel>();
            this.InitializeComponent();
            // ClearButton is only assigned inside InitializeComponent, so this line must follow
            // that call.
            ClearButton.Content = Localisation.Properties.Resources.ClearSignature;
        }
    }
}
