using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.StockDetails
{
    /// <summary>
    /// Shows the stock detail view model that the stock detail page hands it as DataContext.
    /// </summary>
    public sealed partial class StockDetailUserControl : UserControl
    {
        public StockDetailUserControl()
        {
            this.InitializeComponent();
        }
    }
}
