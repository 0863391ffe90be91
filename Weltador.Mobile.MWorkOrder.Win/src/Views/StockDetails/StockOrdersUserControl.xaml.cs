/*
 * A stock action panel for stock orders, with its view model resolved by interface and set before
 * InitializeComponent runs.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.StockDetails
{
    public sealed partial class StockOrdersUserControl : UILogic.Win.BaseClasses.StockActionView
    {
        public StockOrdersUserControl()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IStockOrdersUserControlViewModel>();
            this.InitializeComponent();
        }
    }
}
