/*
 * InventoryActionView whose DataContext is whatever Resolver supplies for IOutgoingStockViewModel,
 * set before its XAML loads.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.InventoryDetails
{
    public sealed partial class OutgoingStock : UILogic.Win.BaseClasses.InventoryActionView
    {
        public OutgoingStock()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IOutgoingStockViewModel>();
            this.InitializeComponent();
        }
    }
}
