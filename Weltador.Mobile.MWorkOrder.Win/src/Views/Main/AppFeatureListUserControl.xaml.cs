using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Main
{
    /// <summary>
    /// The home page's feature tiles with their counts (DataContext: AppFeatureListViewModel).
    /// </summary>
    public sealed partial class AppFeatureListUserControl : UserControl
    {
        public AppFeatureListUserControl()
        {
            this.InitializeComponent();
        }
    }
}
