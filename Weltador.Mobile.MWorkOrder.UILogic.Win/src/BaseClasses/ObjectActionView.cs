/*
 * Empty user control base that types object action screens as IActionView.
 */
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.BaseClasses
{
    public class ObjectActionView : UserControl, IActionView
    {
        
    }
}
