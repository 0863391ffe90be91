/*
 * Shows the stock detail page, with its view model resolved and set as DataContext before
 * InitializeComponent so bindings find it.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.StockDetails
{
    public sealed partial class StockDetailPage : Page
    {
        public StockDetailPage()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.StockDetails.StockDetailPageViewModel>();
            this.InitializeComponent();
        }
    }
}
