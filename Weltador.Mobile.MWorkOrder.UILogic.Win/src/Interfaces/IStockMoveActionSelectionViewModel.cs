/*
 * Navigation-aware stock-move action selector raising ActionSelected.
 */
using System;
using WelriVio.UI.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IStockMoveActionSelectionViewModel : INavigationAware
    {
        event EventHandler ActionSelected;
    }
}
