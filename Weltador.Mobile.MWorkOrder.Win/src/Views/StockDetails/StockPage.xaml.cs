/*
 * Shows the stock page; its view model comes from the resolver and is set before the XAML loads.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.StockDetails
{
    public sealed partial class StockPage : Page
    {
        public StockPage()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.StockDetails.StockPageViewModel>();
            this.InitializeComponent();
        }
    }
}
