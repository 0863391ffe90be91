using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Features
{
    /// <summary>
    /// Represents an action relating to inventory (such as reserving, issuing etc).
    /// </summary>
    public class StockActionFeature : AppFeature
    {
        private StockActionType _action;

        /// <summary>
        /// Gets or sets the type of the action.
        /// </summary>
        /// <value>The type of the action.</value>
        public StockActionType Action
        {
            get { return _action; }
            set
            {
                // Raises a change only when the action type actually differs.
                if (_action != value)
                {
                    _action = value;
                    this.OnPropertyChanged(() => this.Action);
                }
            }
        }
    }
}
