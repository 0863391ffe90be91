/*
 * View model for the customer signature dialog step, backed by a CustomerSignatureFormData that it
 * builds from the injected services. When the dialog is navigated to fresh or refreshed, it loads
 * the form for the current work task's mobile work order, or clears it when there is no task. A
 * bound command lets the user wipe the captured signature.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    public class CustomerSignatureDialogItemViewModel : EiDetailsDialogItemViewModel<CustomerSignatureFormData>
    {
        public string Title => Localisation.Properties.Resources.CustomerSignature;

        public Command ClearSignatureCommand { get; set; }

        public CustomerSignatureDialogItemViewModel(IDataHandler data, IUpdateHandler updateHandler,
            IEventAggregator eventAggregator, IUiController uiController, IWorkTaskContext workTaskContext, IUser userInfo)
            : base(workTaskContext, eventAggregator)
        {
            // The form data is created once per view model, so every later load and clear reuses
            // the same instance.
            FormData = new CustomerSignatureFormData(data, updateHandler, uiController, userInfo);

            ClearSignatureCommand = Command.FromMethod(OnSignatureClear);
        }

        public override async void OnNavigatedTo_W(NavigationEventArgs e, NavigationMode navigationMode, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            // Other navigation modes, such as going back, keep the form data already loaded.
            if (navigationMode is NavigationMode.New or NavigationMode.Refresh)
                await LoadWorkOrder();
        }

        private async Task LoadWorkOrder()
        {
            // Without a work task there is no work order sequence to load, so clearing stops
            // earlier data from lingering.
            if (WorkTaskContext.WorkTask != null)
                await FormData.LoadExecutionInstanceAsync(WorkTaskContext.WorkTask.MobileWorkOrder.MobileWorkOrderSeq);
            else
                FormData.Clear();
        }

        private void OnSignatureClear()
        {
            // Only the signature value on the current row is set to null; the row itself stays.
            FormData.WoSignatureRow.MobSignature = null;
        }
    }
}
