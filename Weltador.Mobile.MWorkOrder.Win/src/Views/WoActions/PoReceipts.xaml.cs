/*
 * Shows the work order's purchase order receipts; its view model is resolved and set as
 * DataContext before the XAML loads so bindings find it.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.WoActions
{
    public sealed partial class PoReceipts : UserControl
    {
        public PoReceipts()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.WoActions.PoReceiptsViewModel>();
            this.InitializeComponent();
        }
    }
}
