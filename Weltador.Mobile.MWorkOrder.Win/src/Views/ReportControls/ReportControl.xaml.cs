/*
 * Loads the report control's XAML only; its bindings use the DataContext its parent provides.
 */
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.ReportControls
{
    public sealed partial class ReportControl : UserControl
    {
        public ReportControl()
        {
            this.InitializeComponent();
        }
    }
}
