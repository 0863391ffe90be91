using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.StockDetails
{
    /// <summary>
    /// Shows the stock action selection view model that the stock detail page hands it as DataContext.
    /// </summary>
    public sealed partial class StockDetailActionSelectionUserControl : UserControl
    {
        public StockDetailActionSelectionUserControl()
        {
            this.InitializeComponent();
        }
    }
}
