using WelriVio.UI.Images;
using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Represents the data for an <see cref="IBadgeView"/>.
    /// </summary>
    public class Badge : ObservableBase
    {
        private UmaImage _image;
        private bool _showImage = true;
        private string _text;
        private bool _showText = true;
        /// <summary>
        /// Nullable, so the setter can raise change notifications, but the getter returns the
        /// non-nullable Color.
        /// </summary>
        private UmaColor? _color;

        /// <summary>
        /// Gets or sets the image displayed in the badge.
        /// </summary>
        /// <value>The image displayed in the badge.</value>
        public UmaImage Image
        {
            get => _image;
            set => SetProperty(ref _image, value);
        }

        /// <summary>
        /// Gets or sets whether the image should be shown.
        /// </summary>
        /// <value>True if the image should be shown; otherwise, false.</value>
        public bool ShowImage
        {
            get => _showImage;
            set => SetProperty(ref _showImage, value);
        }

        /// <summary>
        /// Gets or sets the text displayed below the image.
        /// </summary>
        /// <value>The text displayed below the image.</value>
        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        /// <summary>
        /// Gets or sets whether the text should be shown.
        /// </summary>
        /// <value>True if the text should be shown; otherwise, false.</value>
        public bool ShowText
        {
            get => _showText;
            set => SetProperty(ref _showText, value);
        }

        /// <summary>
        /// Sets the color of the badge.
        /// </summary>
        /// <value>The provided color.</value>
        public UmaColor Color
        {
            get => _color.GetValueOrDefault();
            set
            {
                if (SetProperty(ref _color, value))
                {
                    // Background and foreground are derived from Color, so bindings to them must
                    // be told whenever Color changes.
                    OnPropertyChanged(nameof(BackgroundColor));
                    OnPropertyChanged(nameof(ForegroundColor));
                }
            }
        }

        /// <summary>
        /// Gets the background color of the badge.
        /// </summary>
        /// <value>The calculated background color of the badge.</value>
        public UmaColor BackgroundColor => Color;

        /// <summary>
        /// Gets the foreground color of the badge.
        /// </summary>
        /// <value>The calculated foreground color of the badge.</value>
        public UmaColor ForegroundColor => Color.ToForegroundColor();

        /// <summary>
        /// Updates Text based on the given value.
        /// </summary>
        /// <param name="value">The value.</param>
        public virtual void UpdateTextFromValue(object value)
        {
            // Null becomes an empty string, which hides the text part of the badge in IsVisible.
            Text = value?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Badge" /> is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible => (ShowImage && Image != null) || (ShowText && !string.IsNullOrEmpty(Text));

        /// <summary>
        /// Initializes a new instance of the <see cref="Badge"/> class.
        /// </summary>
        public Badge()
        {
        }
    }
}
