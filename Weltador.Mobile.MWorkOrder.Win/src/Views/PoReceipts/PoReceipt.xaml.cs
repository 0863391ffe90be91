using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.PoReceipts
{
    /// <summary>
    /// Shows the receipt line view model that its page or panel hands it as DataContext.
    /// </summary>
    public sealed partial class PoReceipt : UserControl
    {
        public PoReceipt()
        {
            this.InitializeComponent();
        }
    }
}
