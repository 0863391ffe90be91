/*
 * Extends a sidebar feature with an inventory action type that views can bind to.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Features
{
    public class StockMoveActionFeature : AppFeature
    {
        private InventoryActionType _action;

        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>The action.</value>
        public InventoryActionType Action
        {
            get { return _action; }
            set
            {
                // PropertyChanged is raised only on a real change, so setting the same value again
                // is silent.
                if (_action != value)
                {
                    _action = value;
                    this.OnPropertyChanged(() => this.Action);
                }
            }
        }
    }
}
