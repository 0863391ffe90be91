/*
 * A Button subclass that adds a bindable Symbol dependency property, which defaults to
 * Symbol.Find.
 */
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace WelriVio.UI.Controls
{
    public class CommandControl : Button
    {
        /// <summary>
        /// Values set from XAML, bindings or code are stored through SymbolProperty; a control that
        /// never sets it reads Symbol.Find.
        /// </summary>
        public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register("Symbol", typeof(Symbol), typeof(CommandControl), new PropertyMetadata(Symbol.Find));

        public Symbol Symbol
        {
            get => (Symbol)GetValue(SymbolProperty); set => SetValue(SymbolProperty, value);
        }

        private void CommandControl_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
