using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Screens.EiDetails;
using Weltador.Mobile.MWorkOrder.Screens.NewWork;
using Weltador.Mobile.MWorkOrder.Screens.Stock;
using Weltador.Mobile.MWorkOrder.Screens.WoActions;

namespace Weltador.Mobile.MWorkOrder.Services
{
    /// <summary>
    /// The rest of the navigation routes. Questionnaires by name, PO receipts and purchase requests
    /// have no screen in this app, so those routes report false.
    /// </summary>
    public partial class AppNavigationService
    {
        public bool NavigateToExecutionInstanceDetail(ExecutionInstancesNavParam navParam)
        {
            _navigationService.NavigateTo<ExecutionInstanceTabs, ExecutionInstancesNavParam>(navParam);
            return true;
        }

        public bool NavigateToPoolTaskDetail(TaskNavParam navParam)
        {
            _navigationService.NavigateTo<ExecutionInstanceTabs, TaskNavParam>(navParam);
            return true;
        }

        public bool NavigateToStockDetail(StockNavParam filter)
        {
            _navigationService.NavigateTo<StockTabs, StockNavParam>(filter);
            return true;
        }

        public bool NavigateToNewWork(ObjectNavParam navParam)
        {
            _navigationService.NavigateTo<NewWorkPager, ObjectNavParam>(navParam);
            return true;
        }

        public bool NavigateToQuestionnaire(string survey) => false;

        public bool NavigateToPoReceipt(PoReceiptNavParam navParam) => false;

        public bool NavigateToPurchaseRequest(PurchaseRequestNavParam navParam) => false;

        public bool NavigateToPicturesList(TaskStepsNavParam parameter) => NavigateToPictures(parameter);

        public bool NavigateToNewPicture(TaskStepsNavParam parameter) => NavigateToPictures(parameter);

        /// <summary>
        /// The pictures of the step's work task: the first tab adds one, the second lists them.
        /// </summary>
        private bool NavigateToPictures(TaskStepsNavParam parameter)
        {
            var key = new WorkTaskKey(parameter.WoNo, parameter.MobileWorkOrderSeq, parameter.TaskSeq, parameter.ExecutionInstanceSeq);
            _navigationService.NavigateTo<PicturesTabs, ExecutionInstancesNavParam>(ExecutionInstancesNavParam.FromWorkTaskKey(key));
            return true;
        }
    }
}
