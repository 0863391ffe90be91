/*
 * Shows the purchase order receipt detail page; its view model comes from the resolver and is set
 * before the XAML loads.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.PoReceipts
{
    public sealed partial class PoReceiptDetailPage : Page
    {
        public PoReceiptDetailPage()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.PoReceipts.PoReceiptDetailPageViewModel>();
            this.InitializeComponent();
        }
    }
}
