/*
 * Base user control for work order action screens. At run time it gives each instance the platform
 * entrance animation, but not in the designer.
 */
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Windows.ApplicationModel;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.BaseClasses.YET.TODO
{
    public class WorkOrderActionView : UserControl, IActionView
    {
        public WorkOrderActionView()
        {
            if (!DesignMode.DesignModeEnabled)
            {
                Transitions = new TransitionCollection {new EntranceThemeTransition()};
            }
        }
    }
}
