/*
 * View model listing recent execution instances as TaskObject items, with read-only visibility.
 */
using System.Collections.ObjectModel;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Windows.UI.Xaml;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IRecentExecutionInstanceViewModel
    {
        ObservableCollection<TaskObject> ExecutionInstances { get; set; }

        Visibility ControlVisibility { get; }
    }
}
