/*
 * Moves keyboard focus to the question text box when it loads and again whenever the data context
 * changes, and empties the system clipboard when the second text box gains focus or gets a paste.
 */
using Windows.ApplicationModel.DataTransfer;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;

namespace Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls
{
    public sealed partial class TextUserControl : UserControl
    {
        public TextUserControl()
        {
            InitializeComponent();
        }

        private void QuestionTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            QuestionTextBox.Focus(FocusState.Programmatic);
        }

        /// <summary>
        /// Loaded alone would not move focus again when only the data context changes, so the focus
        /// call is repeated here.
        /// </summary>
        private void UserControl_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            QuestionTextBox.Focus(FocusState.Programmatic);
        }

        private void QuestionTextBox2_GotFocus(object sender, RoutedEventArgs e)
        {
            Clipboard.Clear();
        }

        private void QuestionTextBox2_Paste(object sender, TextControlPasteEventArgs e)
        {
            Clipboard.Clear();
        }
    }
}
