using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Main
{
    /// <summary>
    /// The home page's recently viewed work orders (DataContext: RecentExecutionInstanceViewModel).
    /// </summary>
    public sealed partial class RecentExecutionInstanceUserControl : UserControl
    {
        public RecentExecutionInstanceUserControl()
        {
            this.InitializeComponent();
        }
    }
}
