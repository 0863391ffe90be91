/*
 * Joins INavigationAware and IActionNavigationAware under one type, adding no members itself.
 */
using WelriVio.UI.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IMeasurementViewModel : INavigationAware, IActionNavigationAware
    {
    }
}
