using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Main
{
    /// <summary>
    /// The home page's work orders grouped by state (DataContext: WorkOrderByStateViewModel).
    /// </summary>
    public sealed partial class WorkOrderByStateUserControl : UserControl
    {
        public WorkOrderByStateUserControl()
        {
            this.InitializeComponent();
        }
    }
}
