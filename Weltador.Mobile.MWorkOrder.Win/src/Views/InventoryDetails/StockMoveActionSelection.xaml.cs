using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.InventoryDetails
{
    /// <summary>
    /// Shows the stock move action selection view model that the inventory detail page hands it as
    /// DataContext.
    /// </summary>
    public sealed partial class StockMoveActionSelection : UserControl
    {
        public StockMoveActionSelection()
        {
            this.InitializeComponent();
        }
    }
}
