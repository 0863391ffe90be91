using Android.App;
using Android.OS;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Services;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.StockMove
{
    /// <summary>
    /// Entry to the stock moves: incoming transport tasks, incoming stock, and a new transport
    /// task.
    /// </summary>
    [Activity]
    public class StockMoveMenu : UmaActivity
    {
        private INavigationService _navigationService;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.MoveStock;
            Resolver.BuildUp(this);

            var menu = new MenuListView(this);
            menu.Items.Add(new MenuItem(Localisation.Properties.Resources.IncomingTransportTasks) { OnSelected = (item, menuItem) => _navigationService.NavigateTo<IncomingTaskList>() });
            menu.Items.Add(new MenuItem(Localisation.Properties.Resources.IncomingStock) { OnSelected = (item, menuItem) => _navigationService.NavigateTo<IncomingStockList>() });
            menu.Items.Add(new MenuItem(Localisation.Properties.Resources.AddTransportTask) { OnSelected = (item, menuItem) => _navigationService.NavigateTo<AddTransportTask>() });
            SetContentView(menu);
        }

        [InjectionMethod]
        public void Initialize(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }
    }
}
