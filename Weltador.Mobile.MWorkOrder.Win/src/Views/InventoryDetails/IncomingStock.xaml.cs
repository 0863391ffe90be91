/*
 * InventoryActionView whose DataContext is whatever Resolver supplies for IIncomingStockViewModel,
 * set before its XAML loads.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.InventoryDetails
{
    public sealed partial class IncomingStock : UILogic.Win.BaseClasses.InventoryActionView
    {
        public IncomingStock()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IIncomingStockViewModel>();
            this.InitializeComponent();
        }
    }
}
