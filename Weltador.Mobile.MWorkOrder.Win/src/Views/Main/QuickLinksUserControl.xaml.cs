using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Main
{
    /// <summary>
    /// The home page's quick filters (DataContext: QuickLinksViewModel).
    /// </summary>
    public sealed partial class QuickLinksUserControl : UserControl
    {
        public QuickLinksUserControl()
        {
            this.InitializeComponent();
        }
    }
}
