using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Features
{
    /// <summary>
    /// Represents an action related to an object (such as a sparepart, tool etc).
    /// </summary>
    public class ObjectActionFeature : AppFeature
    {
        private ObjectActionType _action;

        /// <summary>
        /// Gets or sets the type of the action.
        /// </summary>
        /// <value>The type of the action.</value>
        public ObjectActionType Action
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
