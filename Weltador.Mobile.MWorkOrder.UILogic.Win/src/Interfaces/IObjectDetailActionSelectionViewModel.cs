/*
 * Navigation-aware object-detail action selector raising ActionSelected.
 */
using System;
using WelriVio.UI.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IObjectDetailActionSelectionViewModel : INavigationAware
    {
        event EventHandler ActionSelected;
    }
}
