/*
 * Shows a text summary of a ComboMultiSelectField's selected values and opens a multi-select
 * dialog to change them. Setting Field unsubscribes from the old field's ValueChanged, makes the
 * new field the DataContext and subscribes to it. The summary is then rebuilt on every value
 * change, including when the dialog writes its result into Field.Value.
 */
using WelriVio.UI.Converters;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Fields;
using WelriVio.UI.Observables;
using System;
using System.Collections;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Controls
{
    internal sealed partial class ComboMultiSelectFieldControl : UserControl
    {
        public static readonly DependencyProperty FieldProperty = DependencyProperty.Register("Field", typeof(ComboMultiSelectField), typeof(ComboMultiSelectFieldControl), new PropertyMetadata(null, OnFieldChanged));

        public ComboMultiSelectFieldControl()
        {
            this.InitializeComponent();

            this.DefaultStyleKey = typeof(ComboMultiSelectFieldControl);
            this.CommandControl.Command = Command.FromAsyncMethod(() => this.OpenMultiSelectDialog());
        }

        private void Field_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            this.UpdateText();
        }

        private async Task OpenMultiSelectDialog()
        {
            // The current value is passed as the dialog's initial selection, along with the
            // field's IsRequired flag.
            var values = await ItemMultiSelectorDialog.ShowAsync(this.Field.ItemsSource as System.Collections.IEnumerable, this.Field.IsRequired, this.Field.Name, this.Field.Value as System.Collections.IEnumerable);

            if (!values.Dismissed)
            {
                this.Field.Value = values.Result;
            }
        }

        public ComboMultiSelectField Field
        {
            get => (ComboMultiSelectField)GetValue(FieldProperty);
            set => SetValue(FieldProperty, value);
        }

        private static void OnFieldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mult = d as ComboMultiSelectFieldControl;

            // Unhooking the replaced field stops its later value changes from rewriting this
            // control's text.
            if (e.OldValue is ComboMultiSelectField oldField)
            {
                oldField.ValueChanged -= mult.Field_ValueChanged;
            }

            mult.DataContext = mult.Field;
            // A null Field stops here with no subscription, and the summary text keeps its
            // previous content.
            if (mult.Field == null)
            {
                return;
            }

            mult.Field.ValueChanged += mult.Field_ValueChanged;

            mult.UpdateText();
        }

        private void UpdateText()
        {
            this.TextBlockText.Text = MultiSelectToStringConverter.Convert(this.Field.Value).ToString();
        }
    }
}
