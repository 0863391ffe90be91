using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.EiDetails
{
    /// <summary>
    /// On the work order's detail page: the work order's planning form (DataContext: PlanningUserControlViewModel).
    /// </summary>
    public sealed partial class PlanningUserControl : UserControl
    {
        public PlanningUserControl()
        {
            this.InitializeComponent();
        }
    }
}
