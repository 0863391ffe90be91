/*
 * Holds one observable action for a form: a label, a command, an icon and a visibility flag, each
 * raising a property change only when its value differs. Symbol is a convenience over Icon:
 * setting it builds a SymbolIcon, and reading it unpacks whatever SymbolIcon Icon currently holds.
 */
using WelriVio.Framework.UI.Observables;
using WelriVio.UI;
using WelriVio.UI.Observables;
using Windows.UI.Xaml.Controls;

namespace WelriVio.Framework.UI.Forms
{
    public class FormDataAction : ObservableBase
    {
        public string Label
        {
            get { return _label; }
            set
            {
                if (_label != value)
                {
                    _label = value;
                    OnPropertyChanged(nameof(Label));
                }
            }
        }

        public Command Command
        {
            get { return _command; }
            set
            {
                if (_command != value)
                {
                    _command = value;
                    OnPropertyChanged(nameof(Command));
                }
            }
        }

        public IconElement Icon
        {
            get { return _icon; }
            set
            {
                if (_icon != value)
                {
                    _icon = value;
                    OnPropertyChanged(nameof(Icon));
                }
            }
        }

        public Symbol? Symbol
        {
            // Reads back from Icon rather than _symbol, so assigning Icon directly to a non-symbol
            // icon makes this return null.
            get
            {
                var symbolIcon = Icon as SymbolIcon;
                if (symbolIcon != null)
                {
                    return symbolIcon.Symbol;
                }

                return null;
            }
            set
            {
                // Symbol's change notice is raised before Icon is replaced, so a handler reading
                // Symbol at that moment still sees the previous icon's symbol; a null value clears
                // Icon.
                if (_symbol != value)
                {
                    _symbol = value;
                    OnPropertyChanged(nameof(Symbol));
                    Icon = _symbol.HasValue ? new SymbolIcon(_symbol.Value) : null;
                }
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        public FormDataAction(string label, Symbol symbol, Command command)
        {
            Label = label;
            // Because _symbol starts null and the argument is not nullable, this always differs
            // and always gives the action a SymbolIcon.
            Symbol = symbol;
            Command = command;
        }

        private string _label;
        private Command _command;
        private IconElement _icon;
        private Symbol? _symbol;
        /// <summary>
        /// Actions are visible unless hidden, as FormDataViewModel does with its add-new action.
        /// </summary>
        private bool _isVisible = true;
    }
}
