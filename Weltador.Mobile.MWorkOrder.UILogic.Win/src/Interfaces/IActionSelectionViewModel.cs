/*
 * Navigation-aware action selector that raises ActionSelected and can navigate to an action.
 */
using System;
using WelriVio.UI.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IActionSelectionViewModel : INavigationAware, IHasActionSelection
    {
        event EventHandler ActionSelected;
    }
}
