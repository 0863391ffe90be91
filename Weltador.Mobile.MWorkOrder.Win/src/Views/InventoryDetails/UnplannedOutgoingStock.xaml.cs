/*
 * InventoryActionView whose DataContext is whatever Resolver supplies for
 * IUnplannedOutgoingStockViewModel, set before its XAML is loaded.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.InventoryDetails
{
    public sealed partial class UnplannedOutgoingStock : UILogic.Win.BaseClasses.InventoryActionView
    {
        public UnplannedOutgoingStock()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IUnplannedOutgoingStockViewModel>();
            this.InitializeComponent();
        }
    }
}
