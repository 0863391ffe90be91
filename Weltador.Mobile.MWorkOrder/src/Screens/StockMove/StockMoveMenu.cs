/*
 * Offers the stock moves as a menu of four entries. Three entries navigate directly to their
 * screens. The outgoing-stock entry first loads the outgoing transport task lines, shows them in a
 * dialog, and opens the chosen line in OutgoingStockDetails. The services come in through
 * Initialize, called by Resolver.BuildUp in OnCreate, and the menu callbacks read them only when
 * an entry is chosen.
 */
using Android.App;
using Android.OS;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Services;
using Unity;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;

namespace Weltador.Mobile.MWorkOrder.Screens.StockMove
{
    /// <summary>
    /// Entry to the stock moves: incoming transport tasks, incoming stock, outgoing stock, and a
    /// new transport task.
    /// </summary>
    [Activity]
    public class StockMoveMenu : UmaActivity
    {
        private INavigationService _navigationService;
        /// <summary>
        /// Read only when the outgoing-stock entry is chosen.
        /// </summary>
        private IDataHandler _data;
        private IDialogService _dialogService;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.MoveStock;
            // Runs Initialize and sets the service fields that the menu callbacks use.
            Resolver.BuildUp(this);

            var menu = new MenuListView(this);
            menu.Items.Add(new MenuItem(Localisation.Properties.Resources.IncomingTransportTasks) { OnSelected = (item, menuItem) => _navigationService.NavigateTo<IncomingTaskList>() });
            menu.Items.Add(new MenuItem(Localisation.Properties.Resources.IncomingStock) { OnSelected = (item, menuItem) => _navigationService.NavigateTo<IncomingStockList>() });
            // This entry awaits loading the lines and the dialog before anything is opened.
            menu.Items.Add(new MenuItem(Localisation.Properties.Resources.OutgoingStock) { OnSelected = async (item, menuItem) => await OpenOutgoingStock() });
            menu.Items.Add(new MenuItem(Localisation.Properties.Resources.AddTransportTask) { OnSelected = (item, menuItem) => _navigationService.NavigateTo<AddTransportTask>() });
            SetContentView(menu);
        }

        [InjectionMethod]
        public void Initialize(INavigationService navigationService, IDataHandler data, IDialogService dialogService)
        {
            _navigationService = navigationService;
            _data = data;
            _dialogService = dialogService;
        }

        /// <summary>
        /// The outgoing transport task lines to pick from; the picked one opens in OutgoingStockDetails.
        /// </summary>
        private async Task OpenOutgoingStock()
        {
            // A null result or a null OutgoingTasks both become an empty array, so the dialog is
            // shown with no options instead of throwing.
            var lines = (await _data.GetOutgoingTransportTasksAsync())?.OutgoingTasks?.ToArray() ?? new OutgoingTransportTaskLineRow[0];
            // Each option reads "task id | part | quantity"; for example, task 12, part X and
            // quantity 3 show as "12 | X | 3". The option index matches the index in lines.
            var choice = await _dialogService.ShowAsync(Localisation.Properties.Resources.OutgoingStock, null, lines.Select(x => x.TransportTaskId + " | " + x.PartNo + " | " + x.Quantity).ToArray(), true);
            // An index outside the lines, such as a negative value, opens nothing.
            if (choice >= 0 && choice < lines.Length)
                _navigationService.NavigateTo<OutgoingStockDetails, StockMoveNavParam>(StockMoveNavParam.FromOutgoingStock(lines[choice].LineNo, lines[choice].TransportTaskId));
        }
    }
}
