/*
 * Code-behind that puts keyboard focus on the date field both when that field loads and whenever
 * the control receives a new data context.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls
{
    public sealed partial class DateTimeUserControl : UserControl
    {
        public DateTimeUserControl()
        {
            this.InitializeComponent();
        }

        private void DateFieldControl_Loaded(object sender, RoutedEventArgs e)
        {
            DateFieldControl.Focus(FocusState.Programmatic);
        }

        private void UserControl_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            // Focus is set again here so that the date field gets it when a different data object
            // is bound, not only on the first load.
            DateFieldControl.Focus(FocusState.Programmatic);
        }
    }
}
