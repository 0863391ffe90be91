/*
 * Shows the purchase order receipts list page, with its view model resolved and set before
 * InitializeComponent so bindings see it at once.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.PoReceipts
{
    public sealed partial class PoReceiptsListPage : Page
    {
        public PoReceiptsListPage()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.PoReceipts.PoReceiptsListPageViewModel>();
            this.InitializeComponent();
        }
    }
}
