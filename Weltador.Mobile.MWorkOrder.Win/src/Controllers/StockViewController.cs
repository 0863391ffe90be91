/*
 * Maps each stock action type to a newly built stock detail control. Every call returns a new
 * instance.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.Win.Views.StockDetails;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Controllers
{
    public class StockViewController : IStockViewController
    {
        public UserControl GetStockControl(StockActionType type)
        {
            switch (type)
            {
                case StockActionType.Locations:
                    return new StockLocationsUserControl();
                case StockActionType.Orders:
                    return new StockOrdersUserControl();
                case StockActionType.Reservations:
                    return new StockReservationsUserControl();
                // Types without a case get an empty UserControl instead of an exception.
                default:
                    return new UserControl();
            }
        }
    }
}
