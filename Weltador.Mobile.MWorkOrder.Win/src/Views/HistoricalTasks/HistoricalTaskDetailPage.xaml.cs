using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.HistoricalTasks
{
    public sealed partial class HistoricalTaskDetailPage : Page
    {
        public HistoricalTaskDetailPage()
        {
            // The view model is set before InitializeComponent, so bindings already have it when
            // the XAML builds them.
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.HistoricalTasks.HistoricalTaskDetailPageViewModel>();
            this.InitializeComponent();
        }
    }
}
