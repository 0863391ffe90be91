/*
 * Links a purchase request list to its edit form for the current work task. The list is reloaded
 * by TaskSeq on navigation and on execution-instance changes. Choosing a list item loads either a
 * blank request or the chosen request into the form. On arrival, a navigation parameter with work
 * order and requisition numbers can preselect the matching item; otherwise the current selection
 * goes straight to the selection handler. The action-navigation callbacks forward to the standard
 * navigation methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.UI;
using Prism.Events;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
    public class PurchaseRequestViewModel : FormWithListViewModel<PurchaseRequestFormData, PurchaseRequestsListData, PurchaseRequestSummary>, IPurchaseRequestViewModel
    {

        public PurchaseRequestViewModel(PurchaseRequestFormData formData, 
                                        PurchaseRequestsListData listData, 
                                        IDataHandler data, 
                                        IUpdateHandler updateHandler,
                                        IWorkTaskContext workTaskContext, 
                                        IEventAggregator eventAggregator) : base(formData, listData, workTaskContext, eventAggregator)
        {
            // Gives the list a reference to the form it feeds, before any load or selection
            // happens.
            ListData.RelatedFormData = FormData;
        }
        protected override async void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
        {
            base.OnExecutionInstanceChanged(e);
            // The list reloads for every change type except ExecutionInstance itself.
            if (e.ChangeType != ExecutionInstanceChangeType.ExecutionInstance)
            {
                await ListData.LoadAsync(TaskSeq);
            }
        }
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);

            // Awaited first so that Items is filled before it is searched for the navigation
            // target below.
            await ListData.LoadAsync(TaskSeq);

            var navParam = NavigationParameter<PurchaseRequestNavParam>.FromNavigationParameter(e.Parameter);

            PurchaseRequestSummary purchaseRequest = null;

            if (navParam != null)
            {
                // Both WoNo and RequisitionNo must match; if several items match, the first in
                // list order is chosen, and with none the result stays null.
                purchaseRequest = ListData.Items.FirstOrDefault(x => x.PurchaseReqLine.WoNo == navParam.WoNo && x.PurchaseReqLine.RequisitionNo == navParam.RequisitionNo);
            }
            
            if (purchaseRequest != null)
            {
                ListData.SelectedItem = purchaseRequest;
            }
            else
            {
                // Reached when there is no parameter or no match; the current selection, possibly
                // null, is pushed through the handler so the form is still loaded.
                ListData_OnItemSelected(ListData.SelectedItem);
            }
        }

        protected async override void ListData_OnItemSelected(PurchaseRequestSummary item)
        {
            if (item == null)
            {
                // A null item means nothing is selected, so the form is prepared for a new request
                // on the work task's mobile work order.
                await FormData.LoadNewPurchaseRequestAsync(WorkTaskContext.WorkTask.MobileWorkOrder.MobileWorkOrderSeq);
            }
            else
            {
                // An existing request is identified by its line, release and requisition numbers
                // together.
                await FormData.LoadExistingPurchaseRequestAsync(WorkTaskContext.WorkTask.MobileWorkOrderSeq, item.PurchaseReqLine.LineNo, item.PurchaseReqLine.ReleaseNo, item.PurchaseReqLine.RequisitionNo);
            }
        }

        #region IActionNavigationAware implementation

        /// <summary>
        /// Both action-navigation callbacks ignore the action arguments and reuse the ordinary
        /// navigation path.
        /// </summary>
        public void OnActionNavigatedFrom(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
        {
            OnNavigatedFrom(e, state);
        }

        public void OnActionNavigatedTo(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
        {
            OnNavigatedTo(e, state);
        }
        #endregion
    }
}
