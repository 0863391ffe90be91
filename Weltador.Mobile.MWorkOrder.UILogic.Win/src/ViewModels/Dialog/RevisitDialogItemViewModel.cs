/*
 * Dialog step for a revisit, with all of its behaviour inherited from
 * TransitionReasonDialogItemViewModel.
 */
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.UI;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    public class RevisitDialogItemViewModel : TransitionReasonDialogItemViewModel
    {
        /// <summary>
        /// The constructor only passes its four services on to the base class.
        /// </summary>
        public RevisitDialogItemViewModel(IDataHandler data, IEventAggregator eventAggregator, IUiController uiController, IWorkTaskContext workTaskContext)
            : base(data, eventAggregator, uiController, workTaskContext)
        {
        }
    }
}
