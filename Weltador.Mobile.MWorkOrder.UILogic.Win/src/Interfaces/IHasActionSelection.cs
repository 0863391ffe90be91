/*
 * Navigates to an action and returns a bool result.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IHasActionSelection
    {
        bool NavigateToAction(object navParam);
    }
}
