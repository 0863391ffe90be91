/*
 * Navigation-aware stock-detail action selector raising ActionSelected.
 */
using System;
using WelriVio.UI.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IStockDetailActionSelectionUserControlViewModel : INavigationAware
    {
        event EventHandler ActionSelected;
    }

}
