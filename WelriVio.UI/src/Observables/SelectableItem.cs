namespace WelriVio.UI.Observables
{
    /// <summary>
    /// A label shown for a value, as offered by combos, radio groups and pickers.
    /// </summary>
    public class SelectableItem<T> : ObservableBase, ISelectableItem, ISelectableItem<T>
    {
        private bool _isSelected;

        public SelectableItem(string label, T value)
        {
            Label = label;
            Value = value;
        }

        public string Label { get; }

        public T Value { get; }

        object ISelectableItem.Value => Value;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// An item whose value is its label.
        /// </summary>
        public static SelectableItem<string> Create(string label)
        {
            return new SelectableItem<string>(label, label);
        }

        public static SelectableItem<T> Create(string label, T value)
        {
            return new SelectableItem<T>(label, value);
        }

        public static SelectableItem<V> Create<V>(string label, V value)
        {
            return new SelectableItem<V>(label, value);
        }

        public override string ToString()
        {
            return Label;
        }
    }

    /// <summary>
    /// A selectable item shown under a group heading.
    /// </summary>
    public class GroupedSelectableItem<T> : SelectableItem<T>, IGroupedItem
    {
        public GroupedSelectableItem(string label, T value, IItemGroup group) : base(label, value)
        {
            Group = group;
        }

        public IItemGroup Group { get; }
    }
}
