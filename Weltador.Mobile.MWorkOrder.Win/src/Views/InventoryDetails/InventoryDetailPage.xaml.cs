/*
 * Page bound to the InventoryDetailPageViewModel that Resolver supplies at construction, set
 * before InitializeComponent so the XAML sees it at once.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.InventoryDetails
{
    public sealed partial class InventoryDetailPage : Page
    {
        public InventoryDetailPage()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.InventoryDetails.InventoryDetailPageViewModel>();
            this.InitializeComponent();
        }
    }
}
