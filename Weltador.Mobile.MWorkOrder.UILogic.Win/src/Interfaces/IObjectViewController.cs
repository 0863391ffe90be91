/*
 * Returns the user control for an object action type.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IObjectViewController
    {
        UserControl GetObjectControl(ObjectActionType type);
    }
}
