using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.Utility;
using WelriVio.UI.Observables;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Features
{
    /// <summary>
    /// Represents a feature within the application, which is used for displaying commands in the sidebar
    /// of the application.
    /// </summary>
    public class AppFeature : ObservableBase
    {
        private string _name = string.Empty;
        private Style _iconStyle;
        /// <summary>
        /// Starts as black, but no brush is built until Color first changes.
        /// </summary>
        private Color _color = Colors.Black;
        /// <summary>
        /// Stays null until Color is set to something other than black, so ColorBrush may return
        /// null.
        /// </summary>
        private Brush _brush;
        private AppFeatureType _type;
        /// <summary>
        /// Defaults to true, so a new feature shows a count unless HasCount is cleared.
        /// </summary>
        private bool _hasCount = true;
        private int _count;
        private MobileIntegrationRow _integration;
        private Symbol _symbol;
        private bool _isSelected;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    this.OnPropertyChanged(() => this.Name);
                }
            }
        }

        /// <summary>
        /// Gets or sets the icon style.
        /// </summary>
        /// <value>The icon style.</value>
        public Style IconStyle
        {
            get { return _iconStyle; }
            set
            {
                if (this._iconStyle != value)
                {
                    this._iconStyle = value;
                    this.OnPropertyChanged(() => this.IconStyle);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        public Color Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    // A new brush is made on each change instead of updating the old one, so both
                    // notifications below are needed.
                    _brush = new SolidColorBrush(this._color);
                    this.OnPropertyChanged(() => this.Color);
                    // ColorBrush is read-only and changes only here, so this is its only change
                    // notification.
                    this.OnPropertyChanged(() => this.ColorBrush);
                }
            }
        }

        /// <summary>
        /// Gets the color brush.
        /// </summary>
        /// <value>The color brush.</value>
        public Brush ColorBrush
        {
            get { return this._brush; }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public AppFeatureType Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    this.OnPropertyChanged(() => this.Type);
                }
            }
        }

        /// <summary>
        /// Gets or sets the count.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get { return _count; }
            set
            {
                if (_count != value)
                {
                    _count = value;
                    this.OnPropertyChanged(() => this.Count);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this AppFeature has a count.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has count; otherwise, <c>false</c>.
        /// </value>
        public bool HasCount
        {
            get { return this._hasCount; }
            set
            {
                if (this._hasCount != value)
                {
                    this._hasCount = value;
                    this.OnPropertyChanged(() => this.HasCount);
                }
            }
        }

        /// <summary>
        /// Gets or sets the integration.
        /// </summary>
        /// <value>The integration.</value>
        public MobileIntegrationRow Integration
        {
            get { return this._integration; }
            set
            {
                // Compares by reference, so only a different row object raises a change.
                if (this._integration != value)
                {
                    this._integration = value;
                    this.OnPropertyChanged(() => this.Integration);
                }
            }
        }

        /// <summary>
        /// Gets or sets the symbol.
        /// </summary>
        /// <value>The symbol.</value>
        public Symbol Symbol
        {
            get { return this._symbol; }
            set
            {
                if (this._symbol != value)
                {
                    this._symbol = value;
                    this.OnPropertyChanged(() => this.Symbol);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                if (this._isSelected != value)
                {
                    this._isSelected = value;
                    this.OnPropertyChanged(() => this.IsSelected);
                }
            }
        }

        /// <summary>
        /// Raises no change notification, so assign it before the item is bound.
        /// </summary>
        public System.Windows.Input.ICommand NavigateCommand { get; set; }
    }
}
