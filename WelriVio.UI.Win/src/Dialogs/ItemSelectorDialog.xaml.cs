/*
 * Shows a single-choice picker with a filter box and returns the chosen value. ShowAsync wraps the
 * items and the initially selected value in ItemSelectorListData, passing null as its first
 * argument. It marks the data active with a title, shows the dialog and deactivates the data once
 * it closes. While the dialog is loaded, keyboard input is routed to the filter box, and opening
 * it puts focus on the grid. Tapping an item or pressing accept closes with the Value of the list
 * data's SelectedItem. Cancel calls Dismiss.
 */
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;
using WelriVio.UI.Lists;

namespace WelriVio.UI.Dialogs
{
    public sealed partial class ItemSelectorDialog : Controls.Dialog
    {
        public ItemSelectorDialog()
        {
            this.InitializeComponent();
        }

        private void ItemSelectorDialog_Loaded(object sender, RoutedEventArgs e)
        {
            UserFilterBox.FocusOnKeyboardInput = true;
        }

        private void ItemSelectorDialog_Unloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Switched back off on unload so the filter box stops claiming typed keys once the
            // dialog is gone.
            UserFilterBox.FocusOnKeyboardInput = false;
        }

        protected override void OnOpen()
        {
            ItemsGrid.Focus(FocusState.Programmatic);
        }

        public static async Task<UI.Controls.DialogResult> ShowAsync(System.Collections.IEnumerable items, string title, object selectedObjectValue)
        {
            var listData = new ItemSelectorListData(null, items, selectedObjectValue);
            listData.IsActive = true;
            listData.Title = title;

            var tt = new ItemSelectorDialog {DataContext = listData};

            UI.Controls.DialogResult result = await tt.ShowAsync();
            listData.IsActive = false;

            return result;
        }

        /// <summary>
        /// Reads the choice from the bound list data, not the tapped element, so it closes in one
        /// step once that selection is set.
        /// </summary>
        private void ItemsGrid_ItemClick(object sender, TappedRoutedEventArgs e)
        {
            var itemSelectorListData = DataContext as ItemSelectorListData;
            // With no selection, the tap or accept is ignored and the dialog stays open.
            if (itemSelectorListData?.SelectedItem != null)
            {
                Result = itemSelectorListData.SelectedItem.Value;
                Close(Result);
            }
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            var itemSelectorListData = DataContext as ItemSelectorListData;
            if (itemSelectorListData?.SelectedItem != null)
            {
                Result = itemSelectorListData.SelectedItem.Value;
                Close(Result);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Dismiss();
        }
    }
}
