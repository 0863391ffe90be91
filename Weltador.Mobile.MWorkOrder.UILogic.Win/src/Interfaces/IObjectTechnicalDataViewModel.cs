/*
 * Adds no members; it is INavigationAware under the technical data view model's name.
 */
using WelriVio.UI.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IObjectTechnicalDataViewModel : INavigationAware
    {
    }
}
