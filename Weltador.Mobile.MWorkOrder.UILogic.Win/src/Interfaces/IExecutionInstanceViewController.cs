/*
 * Contract returning the user control for an execution instance action type, current or
 * historical.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IExecutionInstanceViewController
    {
        UserControl GetExecutionInstanceControl(ExecutionInstanceActionType type);
        UserControl GetHistoricalExecutionInstanceControl(ExecutionInstanceActionType type);
    }
}
