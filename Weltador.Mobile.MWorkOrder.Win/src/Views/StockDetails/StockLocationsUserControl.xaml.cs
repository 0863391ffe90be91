/*
 * A stock action panel listing stock locations; its view model is resolved by interface and set as
 * DataContext before the XAML loads.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.StockDetails
{
    public sealed partial class StockLocationsUserControl : UILogic.Win.BaseClasses.StockActionView
    {
        public StockLocationsUserControl()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IStockLocationsUserControlViewModel>();
            this.InitializeComponent();
        }
    }
}
