#pragma warning disable CS1591, CS1573, CS0419, CS0168, CS1584, CS1581, CS1580

namespace WelriVio.UI.Dialogs
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Threading.Tasks;
    using Windows.Foundation;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Input;
    using WelriVio.UI.Controls;
    using WelriVio.UI.Lists;
    using WelriVio.UI.Services;
    using WelriVio.UI.Summaries;

    /// <summary>
    /// A dialog class to display a list of lookup objects.
    /// </summary>
    public sealed partial class LookupDialog : Dialog
    {
        public LookupDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Event handler that subscribes to the acceptance of the new view model.
        /// </summary>
        /// <param name="sender">The lookup dialog.</param>
        /// <param name="args">Provided event arguments.</param>
        private void LookupDialog_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {   // Handle automatic closing of the dialog when an item is selected.
            // Only a LookupDialogViewModel gets the Accepted subscription; any other data context
            // leaves closing to the buttons and the search box.
            if (args.NewValue is LookupDialogViewModel viewModel)
            {
                viewModel.Accepted += ViewModel_Accepted;
            }
        }

        /// <summary>
        /// Show a lookup dialog for the request object provided.
        /// </summary>
        /// <typeparam name="T">Call the object type to be looked up.</typeparam>
        /// <param name="request">LookupDialogRequest The request object.</param>
        /// <param name="summaryDefController">ISummaryDefController The summary definition controller.</param>
        /// <returns>LookupResult The result object.</returns>
        public static async Task<LookupResult<T>> ShowAsync<T>(LookupRequest<T> request, ISummaryDefController summaryDefController)
        {
            // A request without a layout name falls back to the "Lookup" layout before the view
            // model reads it.
            if (request.LayoutName == null)
            {
                request.LayoutName = "Lookup";
            }
            var viewModel = new LookupDialogViewModel(summaryDefController);
            // The view model is active only while the dialog is showing, and it is switched off
            // after the await whatever the outcome.
            viewModel.IsActive = true;
            viewModel.LoadRequest(request);

            var dialog = new LookupDialog();
            dialog.DataContext = viewModel;
            var result = await dialog.ShowAsync();

            viewModel.IsActive = false;

            // Only Dismiss, from the cancel button, gives a dismissed result. Every Close path
            // falls through and reads the result from the list data.
            if (result.Dismissed)
            {
                return LookupResult<T>.CreateCanceled();
            }

            return viewModel.ListData.GetResult<T>();
        }

        private void ViewModel_Accepted(object sender, EventArgs e)
        {   // Handle close if accepted.
            Close();
        }

        private void LookupDialog_Loaded(object sender, RoutedEventArgs e)
        {   // Focus on user filter box on load.
            UserFilterBox.FocusOnKeyboardInput = true;
        }

        protected override void OnOpen()
        {   // Focus on the items grid on open so we can use the keyboard right away.
            ItemsGrid.Focus(FocusState.Programmatic);
        }

        private async void LookupDialog_Unloaded(object sender, RoutedEventArgs e)
        {   // Cancel any outstanding request.
            // Stop the search box from catching typed keys once the dialog is gone.
            UserFilterBox.FocusOnKeyboardInput = false;

            if (DataContext is LookupDialogViewModel viewModel)
            {
                // Stop any list update still running, so it does not finish against a closed
                // dialog.
                await viewModel.ListData.CancelUpdateAsync();
            }
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {   
            // Unlike the search box, this closes without checking CanAccept, so the result is read
            // from whatever the list data holds.
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {   // Just close the dialog.
            Dismiss();
        }

        private void UserFilterBox_QuerySubmitted(SearchBox sender, SearchBoxQuerySubmittedEventArgs args)
        {   // Call accept if submitted while there is something selected.
            // Pressing Enter in the search box closes only when an item is selected, and otherwise
            // does nothing.
            if (DataContext is LookupDialogViewModel viewModel && viewModel.CanAccept)
            {
                Close();
            }
        }

        private void ItemsGrid_ItemClick(object sender, ItemClickEventArgs e)
        {   // Forward the click to the viewmodel.
            if (DataContext is LookupDialogViewModel viewModel)
            {
                // A clicked object that is not a LookupItem arrives as null, which clears the
                // selection and accepts nothing.
                viewModel.SelectItem(e.ClickedItem as LookupItem);
            }
        }
    }
}
