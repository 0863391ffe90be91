/*
 * View model that loads work tasks filtered by the enabled home options, with read-only
 * visibility.
 */
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Windows.UI.Xaml;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{


    public interface IWorkOrderByStateViewModel
    {
        Visibility ControlVisibility { get; }

        void LoadData(IEnumerable<TaskObject> workTasks, string[] enabledHomeOptions);
    }
}
