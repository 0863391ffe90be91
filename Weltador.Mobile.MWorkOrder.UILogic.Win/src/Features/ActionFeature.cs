/*
 * Adds an execution instance action type to a sidebar feature and raises a change notification
 * only when the action actually changes.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Features
{
    public class ActionFeature : AppFeature
    {
        private ExecutionInstanceActionType _action;

        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        public ExecutionInstanceActionType Action
        {
            get { return _action; }
            set
            {
                // This equality guard prevents redundant PropertyChanged events to bound views.
                if (_action != value)
                {
                    _action = value;
                    this.OnPropertyChanged(() => this.Action);
                }
            }
        }
    }
}
