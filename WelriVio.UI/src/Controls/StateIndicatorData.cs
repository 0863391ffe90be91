using WelriVio.UI.Observables;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// An object that represents data for an <see cref="IStateIndicatorView" />.
    /// </summary>
    public class StateIndicatorData : ObservableBase
    {
        private State _selectedState;

        /// <summary>
        /// Initializes a new instance of the <see cref="StateIndicatorData"/> class.
        /// </summary>
        public StateIndicatorData()
        {
        }

        /// <summary>
        /// Gets or sets the currently selected state.
        /// </summary>
        /// <value>The selected state.</value>
        public State SelectedState
        {
            get => _selectedState;
            // Only replacing the State object notifies here. Changes to its own properties are
            // raised by that State itself.
            set => SetProperty(ref _selectedState, value);
        }
    }
}
