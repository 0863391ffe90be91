/*
 * Lets the user pick one value for a bound ComboField. Short lists use an inline drop-down, and
 * long lists use a modal item picker. Setting Field makes the field the DataContext, so the XAML
 * bindings read from it. Control_Loaded then keeps one presentation visible, and the command
 * button awaits the dialog and writes the chosen item back.
 */
using WelriVio.UI.Dialogs;
using WelriVio.UI.Fields;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Controls
{
    internal sealed partial class ComboFieldControl : UserControl
    {
        public ComboFieldControl()
        {
            this.InitializeComponent();
            // With more than seven items the button opens the item picker instead of the drop-down.
            this.CommandControl.Command = Command.FromAsyncMethod(() => this.OnOpenField());
        }

        public static readonly DependencyProperty FieldProperty = DependencyProperty.Register("Field", typeof(ComboField), typeof(ComboFieldControl), new PropertyMetadata(null, OnFieldChanged));

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            // The count is taken when the control loads, so only items present then decide the
            // layout. With 8 items, the combo box collapses and the text shows; with 7, the button
            // hides.
            if (this.ItemsComboBox.Items.Count > 7)
            {
                this.ItemsComboBox.Visibility = Visibility.Collapsed;
                this.TextBlockText.Visibility = Visibility.Visible;
            }
            else
            {
                this.CommandControl.Visibility = Visibility.Collapsed;
            }
        }

        private async Task OnOpenField()
        {
            var selected = await ItemSelectorDialog.ShowAsync(this.Field.ItemsSource as System.Collections.IEnumerable, this.Field.Name, this.Field.Value);

            // A dismissed dialog leaves Field.Value unchanged.
            if (!selected.Dismissed)
            {
                this.Field.Value = selected.Result;
            }
        }

        public ComboField Field
        {
            get => (ComboField)GetValue(FieldProperty);
            set => SetValue(FieldProperty, value);
        }

        private static void OnFieldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ComboFieldControl).DataContext = (d as ComboFieldControl).Field;
        }
    }
}
