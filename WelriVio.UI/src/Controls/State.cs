using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Represents a <see cref="StateIndicatorData" />'s state.
    /// </summary>
    public class State : ObservableBase
    {
        /// <summary>
        /// No range is enforced for this value.
        /// </summary>
        private double _completed;
        public double Completed
        {
            get => _completed;
            set => SetProperty(ref _completed, value);
        }

        private string _name;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private UmaColor? _emphasisColor;
        public UmaColor? EmphasisColor
        {
            get => _emphasisColor;
            set => SetProperty(ref _emphasisColor, value);
        }

        /// <summary>
        /// A light version of the emphasis color, 0.8 toward white, used for progress. It is null
        /// when there is no emphasis color. It raises no notification of its own when EmphasisColor
        /// changes.
        /// </summary>
        public UmaColor? ProgressTint => EmphasisColor?.Tint(UmaColors.White, 0.8);

        /// <summary>
        /// Initializes a new instance of the <see cref="State"/> class.
        /// </summary>
        public State()
        {
        }
    }
}
