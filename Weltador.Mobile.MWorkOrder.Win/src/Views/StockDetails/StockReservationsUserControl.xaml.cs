/*
 * A stock action panel for reservations; it resolves its view model by its concrete class, not by
 * an interface, and sets it before the XAML loads.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.StockDetails
{
    public sealed partial class StockReservationsUserControl : UILogic.Win.BaseClasses.StockActionView
    {
        public StockReservationsUserControl()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.StockDetails.StockReservationsUserControlViewModel>();
            this.InitializeComponent();
        }
    }
}
