/*
 * Code-behind for a long-text question. It focuses the main text box when that box loads and on
 * every data-context change. On a change it also subscribes to the view model's OnLoad event, so
 * that event reloads both masked text boxes. A paste that reaches the paste handler clears the
 * system clipboard.
 */
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls;
using Windows.ApplicationModel.DataTransfer;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls
{
    public sealed partial class LongTextUserControl : UserControl
    {
        public LongTextUserControl()
        {
            this.InitializeComponent();
        }

        private void TextBox1_Loaded(object sender, RoutedEventArgs e)
        {
            textBox1.Focus(FocusState.Programmatic);
        }

        private void UserControl_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            textBox1.Focus(FocusState.Programmatic);
            if (this.DataContext is LongTextUserControlViewModel viewModel)
            {
                // A new handler is attached on every change to a LongTextUserControlViewModel, and
                // none is detached here.
                viewModel.OnLoad += (s, e) =>
                {
                    maskedTextBox1.Load();
                    maskedTextBox2.Load();
                };
            }
        }

        private void MaskedTextBox_Paste(object sender, TextControlPasteEventArgs e)
        {
            // The clipboard is emptied, but e.Handled is left unset.
            Clipboard.Clear();
        }
    }
}
