/*
 * InventoryActionView whose DataContext is whatever Resolver supplies for
 * IUnplannedIncomingStockViewModel, set before its XAML is loaded.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.InventoryDetails
{
    public sealed partial class UnplannedIncomingStock : UILogic.Win.BaseClasses.InventoryActionView
    {
        public UnplannedIncomingStock()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IUnplannedIncomingStockViewModel>();
            this.InitializeComponent();
        }
    }
}
