/*
 * Dialog item whose DataContext is the
 * UnplannedOutgoingStockFromMobileWarehouseDialogItemViewModel from Resolver, set before
 * InitializeComponent so the XAML bindings see it from the start.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Dialogs
{
    public sealed partial class UnplannedOutgoingStockForRecieverDialogItem : UserControl
    {
        public UnplannedOutgoingStockForRecieverDialogItem()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.Dialog.UnplannedOutgoingStockFromMobileWarehouseDialogItemViewModel>();
            this.InitializeComponent();
        }
    }
}
