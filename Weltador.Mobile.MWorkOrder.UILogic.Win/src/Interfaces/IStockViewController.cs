/*
 * Returns the user control for a stock action type.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IStockViewController
    {
        UserControl GetStockControl(StockActionType type);
    }
}
