/*
 * Declares an on-hold reason dialog item that adds nothing to TransitionReasonDialogItemViewModel.
 * Its constructor hands the data handler, event aggregator, UI controller and work-task context
 * unchanged to the base.
 */
using WelriVio.Framework.UI;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    public class OnHoldDialogItemViewModel : TransitionReasonDialogItemViewModel
    {
        public OnHoldDialogItemViewModel(IDataHandler data, IEventAggregator eventAggregator, 
            IUiController uiController, IWorkTaskContext workTaskContext
        ) : base(data, eventAggregator, uiController, workTaskContext)
        {
        }
    }
}
