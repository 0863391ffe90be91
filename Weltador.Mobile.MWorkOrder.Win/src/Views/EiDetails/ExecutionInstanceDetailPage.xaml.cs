/*
 * Page bound to the ExecutionInstanceDetailPageViewModel that Resolver supplies at construction,
 * set before InitializeComponent so the XAML sees it at once.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.EiDetails
{
    public sealed partial class ExecutionInstanceDetailPage : Page
    {
        public ExecutionInstanceDetailPage()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.EiDetails.ExecutionInstanceDetailPageViewModel>();
            this.InitializeComponent();
        }
    }
}
