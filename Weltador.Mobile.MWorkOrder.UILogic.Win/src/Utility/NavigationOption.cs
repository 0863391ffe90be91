/*
 * Describes one wizard step: the control to show, an optional command, extra data and a
 * navigated-to flag.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Utility
{
    using System.Windows.Input;
    using Windows.UI.Xaml.Controls;

    public class NavigationOption
    {
        public UserControl Control { get; set; }

        public ICommand Command { get; set; }

        public object AdditionalData { get; set; }

        public bool HasNavigatedTo { get; set; }
    }
}
