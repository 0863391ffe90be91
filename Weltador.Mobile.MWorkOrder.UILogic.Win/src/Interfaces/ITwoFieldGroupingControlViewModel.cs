/*
 * View model that groups task objects using maintenance priority rows, with settable visibility.
 */
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Windows.UI.Xaml;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface ITwoFieldGroupingControlViewModel
    {
        void LoadData(IEnumerable<TaskObject> taskObject,
            IEnumerable<MaintenancePriorityRow> maintenancePriority);

        Visibility ControlVisibility { get; set; }
    }
}
