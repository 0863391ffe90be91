/*
 * Shows a dialog where the user picks several items from a list and returns the picked ones.
 * ShowAsync wraps the items in ItemMultiSelectorListData, marks it active and titled, and binds it
 * as the DataContext of a new dialog. It awaits the dialog, then deactivates the data. When the
 * grid loads, the preselected items are added to its selection. Accept returns the grid's
 * selection, and cancel calls Dismiss without setting Result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using WelriVio.UI.Lists;
using WelriVio.UI.Observables;

namespace WelriVio.UI.Dialogs
{
    public sealed partial class ItemMultiSelectorDialog : Controls.Dialog
    {
        private readonly System.Collections.IEnumerable _selectedItems;

        public ItemMultiSelectorDialog(System.Collections.IEnumerable selectedItems)
        {
            InitializeComponent();
            // Multiple mode lets ItemsGrid_Loaded add every preselected entry rather than one.
            ItemsGrid.SelectionMode = Windows.UI.Xaml.Controls.ListViewSelectionMode.Multiple;
            _selectedItems = selectedItems;
        }

        public static async Task<UI.Controls.DialogResult> ShowAsync(System.Collections.IEnumerable items, bool isRequired, string title, System.Collections.IEnumerable selectedItems)
        {
            
                var listData = new ItemMultiSelectorListData(items, selectedItems, isRequired);
                listData.IsActive = true;
                listData.Title = title;

                var tt = new ItemMultiSelectorDialog(selectedItems) {DataContext = listData};
                var result = await tt.ShowAsync();
                // Runs after the dialog closes, whether it was accepted or dismissed.
                listData.IsActive = false;

            return result;
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            // Cast is deferred, so an item that is not an ISelectableItem throws only when Result
            // is enumerated.
            Result = ItemsGrid.SelectedItems.Cast<ISelectableItem>();
            Close(Result);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Dismiss();
        }

        private void ItemsGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // A null collection means nothing starts selected.
            if (_selectedItems != null)
            {
                foreach (var selectedItem in _selectedItems)
                {
                    ItemsGrid.SelectedItems.Add(selectedItem);
                }
            }
        }
    }
}
