/*
 * Shows the pool task list page; its view model comes from the resolver and is set as DataContext
 * before the XAML loads.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.PoolTasks
{
    public sealed partial class PoolTaskListPage : Page
    {
        public PoolTaskListPage()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.PoolTasks.PoolTaskListPageViewModel>();
            this.InitializeComponent();
        }
    }
}
