/*
 * On load, copies the view model's saved SelectedItems into the selection of MyListOfItems so the
 * list shows the earlier answers. Items already selected in the list are skipped. Single-answer
 * questions set SelectedItem; any other limit adds to SelectedItems.
 */
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls;

using Microsoft.Practices.ObjectBuilder2;
using System;
using System.Collections.ObjectModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls
{
    public sealed partial class MultipleChoiceUserControl : UserControl
    {
        public MultipleChoiceUserControl()
        {
            this.InitializeComponent();
        }

        private void MultipleChoiceUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A null or other DataContext selects nothing.
            if (this.DataContext != null)
            {
                if (this.DataContext is MultipleChoiceUserControlViewModel viewModel)
                {
                    // ForEach here is the ObjectBuilder2 extension, which runs the lambda once per
                    // saved item in order.
                    viewModel.SelectedItems.ForEach(item =>
                    {
                        // This check keeps a later Loaded event from adding the same item twice.
                        if (!MyListOfItems.SelectedItems.Contains(item))
                        {
                            // With a limit of 1, each assignment replaces the previous selection.
                            // Saved items A then B leave only B selected.
                            if (viewModel.QuestionItem.Question.MaxChoiceAnswersToSelect == 1)
                            {
                                MyListOfItems.SelectedItem = item;
                            }
                            else
                            {
                                // Any other limit, including 0, adds the item without checking the
                                // count against the maximum.
                                MyListOfItems.SelectedItems.Add(item);
                            }
                        }
                    });
                }
            }
        }
    }
}
