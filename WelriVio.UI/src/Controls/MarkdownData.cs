using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Represents the data needed to depict a series of markdown sections.
    /// </summary>
    /// <seealso cref="WelriVio.UI.Observables.ObservableBase" />
    public partial class MarkdownData : ObservableBase
    {
        private string _text;
        private UmaColor? _color;

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        public UmaColor? Color
        {
            get => _color;
            set
            {
                if (SetProperty(ref _color, value))
                {
                    // BackgroundColor and TextColor are derived from Color, so their bindings must
                    // be told when Color changes.
                    OnPropertyChanged(nameof(BackgroundColor));
                    OnPropertyChanged(nameof(TextColor));
                }
            }
        }
    }
}
