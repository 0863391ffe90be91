/*
 * Base user control for task action screens. At run time it gives each instance the platform
 * entrance animation, but not in the designer.
 */
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Windows.ApplicationModel;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.BaseClasses
{
    public class TaskActionView : UserControl, IActionView
    {
        public TaskActionView()
        {
            if (!DesignMode.DesignModeEnabled)
            {
                Transitions = new TransitionCollection {new EntranceThemeTransition()};
            }
        }
    }
}
