using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.EiDetails
{
    /// <summary>
    /// On the work order's detail page: the work order's details form (DataContext: DetailUserControlViewModel).
    /// </summary>
    public sealed partial class DetailUserControl : UserControl
    {
        public DetailUserControl()
        {
            this.InitializeComponent();
        }
    }
}
