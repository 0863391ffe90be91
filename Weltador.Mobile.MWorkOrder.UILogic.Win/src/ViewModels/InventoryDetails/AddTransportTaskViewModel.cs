/*
 * Presents a form that creates a transport task. It is tied to the "StockMoveInventory" editing
 * group, and each navigation to the page asks the form data for a new task. Saving and cancelling
 * go straight to the form data.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.UI.Forms;
using WelriVio.UI.Navigation;
using Prism.Events;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.InventoryDetails
{
    public class AddTransportTaskViewModel : FormDataViewModel<AddTransportTaskFormData>, IAddTransportTaskViewModel, INavigationAware
    {
        public const string EditingGroupName = "StockMoveInventory";

        public AddTransportTaskViewModel(AddTransportTaskFormData formData, IEventAggregator eventAggregator) : base(eventAggregator)
        {
            EditingGroup = EditingGroupName;
            FormData = formData;
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);

            // This runs after the base navigation handling on every arrival, so the form data is
            // asked for a new transport task each time the page is shown.
            FormData.LoadNewTransportTask();
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
        }

        /// <summary>
        /// Both save and cancel only await the form data; this class keeps no edit state of its
        /// own.
        /// </summary>
        protected override async Task OnSaveChangesAsync()
        {
            await FormData.SaveChangesAsync();
        }

        protected override async Task OnCancelChangesAsync()
        {
            await FormData.CancelChangesAsync();
        }
    }
}
