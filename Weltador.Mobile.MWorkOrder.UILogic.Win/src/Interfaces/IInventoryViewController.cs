/*
 * Returns the user control for an inventory action type.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IInventoryViewController
    {
        UserControl GetInventoryControl(InventoryActionType type);
    }
}
