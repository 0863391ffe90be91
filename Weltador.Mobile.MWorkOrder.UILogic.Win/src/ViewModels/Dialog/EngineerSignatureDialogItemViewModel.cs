/*
 * Shows and edits the engineer's signature for the current work task. The form data is built from
 * the injected services, and on new or refreshed navigation it is reloaded using the work order
 * sequence of the context's current work task. A command sets the stored signature to null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI;
using Prism.Events;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    public class EngineerSignatureDialogItemViewModel : EiDetailsDialogItemViewModel<EngineerSignatureFormData>
    {
        public string Title => Localisation.Properties.Resources.MySignature;
        public Command ClearSignatureCommand { get; set; }

        public EngineerSignatureDialogItemViewModel(IDataHandler data, IUpdateHandler updateHandler,
            IEventAggregator eventAggregator, IUiController uiController, IWorkTaskContext workTaskContext, IUser userInfo)
            : base(workTaskContext, eventAggregator)
        {
            FormData = new EngineerSignatureFormData(data, updateHandler, uiController, userInfo);
            ClearSignatureCommand = Command.FromMethod(OnSignatureClear);
        }

        public override async void OnNavigatedTo_W(NavigationEventArgs e, NavigationMode navigationMode, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            // Back and Forward navigation keep the form data already loaded; only New and Refresh
            // reload it.
            if (navigationMode == NavigationMode.New || navigationMode == NavigationMode.Refresh)
            {
                await LoadWorkOrder();
            }
        }

        private async Task LoadWorkOrder()
        {
            // With no current work task there is no work order sequence to load, so the form data
            // is cleared instead.
            if (WorkTaskContext.WorkTask != null)
            {
                await FormData.LoadExecutionInstanceAsync(WorkTaskContext.WorkTask.MobileWorkOrder
                    .MobileWorkOrderSeq);
            }
            else
            {
                FormData.Clear();
            }
        }

        private void OnSignatureClear()
        {
            // The signature row itself is kept; only its signature value is set to null.
            FormData.WoSignatureRow.MobSignature = null;
        }
    }
}
