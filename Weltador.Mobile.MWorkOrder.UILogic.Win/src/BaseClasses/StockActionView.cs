/*
 * Empty user control base that types stock action screens as IActionView.
 */
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.BaseClasses
{
    public class StockActionView : UserControl, IActionView
    {
        
    }
}
