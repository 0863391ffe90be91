/*
 * Backs the stock orders panel. On navigation it loads StockOrdersListData for the contract and
 * part number in the StockNavParam, and it exposes three commands that open summary definition
 * designers through the same list data. The action selection view model binds it as the orders
 * control's DataContext and sends it navigation events while that action is shown.
 */
using Weltador.Mobile.MWorkOrder.Core.Lists;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.StockDetails
{
    public class StockOrdersUserControlViewModel : ViewModelBase, IStockOrdersUserControlViewModel, INavigationAware
    {
        public StockOrdersListData ListData { get; }

        public StockOrdersUserControlViewModel(StockOrdersListData listData)
        {
            // Each command wraps a handler that forwards to the matching ListData method.
            OpenPurchaseRequisitionSummaryDefDesignerCommand = Command.FromMethod(OnOpenPurchaseRequisitionSummaryDefDesigner);
            OpenPurchaseOrderSummaryDefDesignerCommand = Command.FromMethod(OnOpenPurchaseOrderSummaryDefDesigner);
            OpenRequisitionLineSummaryDefDesignerCommand = Command.FromMethod(OnOpenRequisitionLineSummaryDefDesigner);

            ListData = listData;
        }

        /// <summary>
        /// Because this is async void, the caller regains control as soon as loading starts, so the
        /// panel can appear before its list is filled. When parsing yields null, no load is
        /// started.
        /// </summary>
        public async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            var navParam = NavigationParameter<StockNavParam>.FromNavigationParameter(e.Parameter);
            if (navParam != null)
            {
                await ListData.LoadAsync(navParam.Contract, navParam.PartNo);
            }
        }

        /// <summary>
        /// Nothing is written here, so this panel leaves its state bucket untouched.
        /// </summary>
        public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
        }

        public ICommand OpenPurchaseRequisitionSummaryDefDesignerCommand { get; private set; }
        public ICommand OpenPurchaseOrderSummaryDefDesignerCommand { get; private set; }
        public ICommand OpenRequisitionLineSummaryDefDesignerCommand { get; private set; }

        /// <summary>
        /// The returned task is not awaited, so the command finishes before the open operation
        /// completes; the other two handlers behave the same way.
        /// </summary>
        private void OnOpenPurchaseRequisitionSummaryDefDesigner()
        {
            ListData.OpenPurchaseRequisitionSummaryDefDesignerAsync();
        }

        private void OnOpenPurchaseOrderSummaryDefDesigner()
        {
            ListData.OpenPurchaseOrderSummaryDefDesignerAsync();
        }

        private void OnOpenRequisitionLineSummaryDefDesigner()
        {
            ListData.OpenRequisitionLineSummaryDefDesignerAsync();
        }
    }
}
