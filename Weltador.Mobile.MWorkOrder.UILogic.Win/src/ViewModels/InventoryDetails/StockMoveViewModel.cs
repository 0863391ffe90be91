/*
 * Base for stock-move view models: on construction it sets EditingGroup to StockMoveInventory, and
 * it exposes a FormLoaded flag that subclasses can set.
 */
using WelriVio.Framework.UI.Observables;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.InventoryDetails
{
    public class StockMoveViewModel : EditingViewModel
    {
        public bool FormLoaded { get; protected set; }
        public const string EditingGroupName = "StockMoveInventory";

        public StockMoveViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            EditingGroup = EditingGroupName;
        }
    }
}
