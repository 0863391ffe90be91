/*
 * Keeps a list of answered questions scrolled to its end when its view model asks. On load it
 * subscribes to the view model's GoToEnd and GoToEndAndSelect events, and on unload it
 * unsubscribes. GoToEnd scrolls to the last item, and GoToEndAndSelect also selects that item. Any
 * change of selection scrolls the selected item into view.
 */
using System;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls;


namespace Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls
{
    public sealed partial class AnsweredQuestionsUserControl : UserControl
    {
        public AnsweredQuestionsUserControl()
        {
            this.InitializeComponent();
        }

        private void MoveToEnd(object sender, EventArgs e)
        {
            var last = lstView.Items.LastOrDefault();
            if (last != null)
            {
                this.lstView.ScrollIntoView(last);
            }
        }

        private void AnsweredControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.AttachEvents();
        }

        private void AnsweredControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.AttachEvents(false);
        }

        private void AttachEvents(bool attach = true)
        {
            // Handlers are added or removed only for an AnsweredQuestionsUserControlViewModel data
            // context; with any other data context, or none, nothing is wired.
            var viewModel = this.DataContext as AnsweredQuestionsUserControlViewModel;
            if (viewModel != null)
            {
                if (attach)
                {
                    viewModel.GoToEnd += this.MoveToEnd;
                    viewModel.GoToEndAndSelect += this.MoveToEndAndSelect;
                }
                else
                {
                    viewModel.GoToEnd -= this.MoveToEnd;
                    viewModel.GoToEndAndSelect -= this.MoveToEndAndSelect;
                }
            }
        }

        private void MoveToEndAndSelect(object sender, EventArgs e)
        {
            this.ScrollIntoView();
            var list = this.lstView;
            if (list.Items != null && list.Items.Any())
            {
                // The view model's handlers stay detached while the selection is set, so a GoToEnd
                // or GoToEndAndSelect raised during the assignment is not handled here; they are
                // attached again right after.
                AttachEvents(false);

                list.SelectedItem = list.Items.Last();

                AttachEvents();
            }
        }

        private void LstView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ScrollIntoView();
        }

        private void ScrollIntoView()
        {
            var list = this.lstView;

            if (list.SelectedItem != null)
            {
                list.ScrollIntoView(list.SelectedItem);
            }
        }
    }
}
