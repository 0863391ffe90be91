/*
 * Base user control for inventory action screens. At run time it gives each instance the platform
 * entrance animation. The designer check keeps the animation off the design surface.
 */
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Windows.ApplicationModel;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.BaseClasses
{
    public class InventoryActionView : UserControl, IActionView
    {
        public InventoryActionView()
        {
            if (!DesignMode.DesignModeEnabled)
            {
                Transitions = new TransitionCollection {new EntranceThemeTransition()};
            }
        }
    }
}
