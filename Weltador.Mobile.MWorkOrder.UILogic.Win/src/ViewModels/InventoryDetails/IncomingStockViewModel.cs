/*
 * Shows a list of incoming stock in transit next to a detail form for the selected entry. On
 * navigation it subscribes to data-change events, loads the list and then loads the detail for the
 * current selection. Picking another list item reloads the detail, and so does a non-sync change
 * to in-transit inventory rows. Leaving the page removes the subscription. Save and cancel are
 * handed to the form data.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Core.Lists.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using DataChangedEvent = WelriVio.AppData.DataChangedEvent;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Lists;
using WelriVio.UI.Navigation;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.InventoryDetails
{
    public class IncomingStockViewModel : FormWithListViewModelBase<IncomingStockDetailFormData, IncomingStockDetailListData, IncomingStockSummary>, IIncomingStockViewModel, INavigationAware
    {
        /// <summary>
        /// This is passed to the base constructor as the editing group, with the same value the
        /// transport-task view model uses.
        /// </summary>
        public const string EditingGroupName = "StockMoveInventory";

        public IncomingStockViewModel(IncomingStockDetailFormData formData, IncomingStockDetailListData listData, IEventAggregator eventAggregator, IUiController uiController, IStockMoveHandler stockmoveHandler) :
            base(formData, listData, eventAggregator, EditingGroupName)
        {
            // Links the list to the same form data this view model edits.
            ListData.RelatedFormData = FormData;
        }

        private void FormData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FormData.HasChanges))
            {
                HasChanges = FormData.HasChanges;
            }
        }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            // Subscribing with ThreadOption.UIThread makes OnDataChanged run on the UI thread. The
            // matching Unsubscribe in OnNavigatedFrom stops the reloads once the page is left.
            EventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnDataChanged, ThreadOption.UIThread);

            // The list is loaded first so that LoadIncommingStocks reads the selection that
            // results from loading. If nothing is selected, the form is cleared with a null load.
            await ListData.LoadAsync();
            LoadIncommingStocks();
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            EventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(OnDataChanged);
        }

        private async void OnDataChanged(DataChangedEventArgs args)
        {
            // Changes whose cause is "Sync" are ignored. A reload happens only if the change set
            // touches InventoryInTransitRow.
            if (args.Cause != "Sync" && args.ChangeSet.HasChanges<Weltador.Mobile.MWorkOrder.Data.InventoryInTransitRow>())
            {
                await LoadIncommingStocksAsync();
            }
        }

        protected override void ListData_OnItemSelected(IncomingStockSummary item)
        {
            LoadIncommingStocks();
        }

        /// <summary>
        /// This fire-and-forget wrapper lets synchronous callers, such as the item-selection
        /// override and OnNavigatedTo, start the async load.
        /// </summary>
        private async void LoadIncommingStocks()
        {
            await LoadIncommingStocksAsync();
        }

        private async Task LoadIncommingStocksAsync()
        {
            // While the list is updating, its selection is not read and no detail load is started.
            if (ListData.IsUpdating) return;

            if (ListData.SelectedItem == null)
            {
                FormData.LoadInventoryInTransit(null);
            }
            else
            {
                var item = ListData.SelectedItem.IncomingStock;

                // The selected record's nine key fields are passed in this fixed order to identify
                // which in-transit inventory the form loads.
                await FormData.LoadInventoryInTransitAsync(item.ActivitySeq, item.ConfigurationId, item.Contract, item.EngChgLevel, item.LocationNo, item.LotBatchNo, item.PartNo, item.SerialNo, item.WaivDevRejNo);
            }
        }

        protected override void OnIsEditingAllowedChanged()
        {
            base.OnIsEditingAllowedChanged();
        }

        protected override Task OnSaveChangesAsync()
        {
            return FormData.SaveChangesAsync();
        }

        protected override async Task OnCancelChangesAsync()
        {
            await FormData.CancelChangesAsync();
        }
    }
}
