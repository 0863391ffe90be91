namespace WelriVio.UI.Fields
{
    /// <summary>
    /// Represents a large editable text edit field. Bind a <see cref="TextField"/> to this property and
    /// <see cref="WelriVio.UI.Presenters.PropertyPresenter">PropertyPresenter</see> will display a text box
    /// of the specified height.
    /// </summary>
    /// <remarks> 
    /// This is an unconstrained field, leaving the appropriate resolution of visual dimensions to
    /// <see cref="WelriVio.UI.Presenters.PropertyPresenter">PropertyPresenter</see>
    /// </remarks>
    public class LargeTextEdit : TextField
    {
        /// <summary>
        /// Default height is 64 pixels.
        /// </summary>
        private int _height = 64;
        /// <summary>
        /// Gets or sets the height of the text box in pixels
        /// </summary>
        public int Height
        {
            get => _height;
            set
            {
                // Notifies only on a real change.
                if (_height != value)
                {
                    _height = value;
                    OnPropertyChanged(nameof(Height));
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="LargeTextEdit"/>.
        /// </summary>
        public LargeTextEdit()
        {
            FieldType = "LargeTextEdit";
        }
    }
}
