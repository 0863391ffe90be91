/*
 * XAML control that sets no DataContext in code, so the one from its XAML or parent applies.
 */
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Main
{
    public sealed partial class TwoFieldGroupingUserControl : UserControl
    {
        public TwoFieldGroupingUserControl()
        {
            this.InitializeComponent();
        }
    }
}
