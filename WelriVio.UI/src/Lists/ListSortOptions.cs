using System.Collections.ObjectModel;
using WelriVio.UI.Observables;

namespace WelriVio.UI.Lists
{
    /// <summary>
    /// The ways a list can be ordered, the one chosen and its direction.
    /// </summary>
    public class ListSortOptions : ObservableBase
    {
        private ISelectableItem _selectedOption;
        private bool _sortDescending;

        public ObservableCollection<ISelectableItem> Options { get; } = new ObservableCollection<ISelectableItem>();

        public ISelectableItem SelectedOption
        {
            get => _selectedOption;
            set => SetProperty(ref _selectedOption, value);
        }

        public bool SortDescending
        {
            get => _sortDescending;
            set => SetProperty(ref _sortDescending, value);
        }
    }
}
