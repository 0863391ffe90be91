using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.EiDetails
{
    /// <summary>
    /// On the work order's detail page: the work order's report-in form, shown while its view model says so (DataContext: ReportInUserControlViewModel).
    /// </summary>
    public sealed partial class ReportInUserControl : UserControl
    {
        public ReportInUserControl()
        {
            this.InitializeComponent();
        }
    }
}
