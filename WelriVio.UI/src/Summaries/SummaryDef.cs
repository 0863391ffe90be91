using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using WelriVio.UI.Controls;
using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.UI.Summaries
{
    /// <summary>
    /// The layout of a summary card: the items shown, each at its row and column, and the items
    /// a designer may add. LayoutChanged is raised when items are added, removed or moved.
    /// </summary>
    public class SummaryDef : ObservableBase
    {
        private const string ItemsKey = "Items";
        private const string RowKey = "Row";
        private const string ColumnKey = "Column";
        private const string LabelLocationKey = "LabelLocation";
        private const string MaxLinesKey = "MaxLines";

        private readonly System.Collections.Generic.HashSet<SummaryDefItem> _watchedItems = new System.Collections.Generic.HashSet<SummaryDefItem>();
        private string _layoutName;
        private string _layoutVariant;
        private int _deferCount;
        private bool _layoutChangedPending;

        public SummaryDef()
        {
            Items.CollectionChanged += Items_CollectionChanged;
        }

        public event EventHandler LayoutChanged;

        public ObservableCollection<SummaryDefItem> Items { get; } = new ObservableCollection<SummaryDefItem>();

        /// <summary>
        /// Every item the designer offers for this summary.
        /// </summary>
        public ObservableCollection<SummaryDefItem> DesignerItems { get; } = new ObservableCollection<SummaryDefItem>();

        public string LayoutName
        {
            get => _layoutName;
            set => SetProperty(ref _layoutName, value);
        }

        public string LayoutVariant
        {
            get => _layoutVariant;
            set => SetProperty(ref _layoutVariant, value);
        }

        /// <summary>
        /// Holds LayoutChanged back until the returned scope is disposed, then raises it once if
        /// the layout changed meanwhile.
        /// </summary>
        public IDisposable DeferLayoutChanged()
        {
            _deferCount++;
            return new DeferScope(this);
        }

        /// <summary>
        /// Whether any shown item displays every word of the filter for the data item.
        /// </summary>
        public bool MatchFilter(string filter, object dataContext)
        {
            if (string.IsNullOrWhiteSpace(filter))
            {
                return true;
            }

            var terms = filter.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var values = Items.Select(x => x.GetDisplayValue(dataContext)).Where(x => x != null).ToArray();
            return terms.All(term => values.Any(value => value.IndexOf(term, StringComparison.CurrentCultureIgnoreCase) >= 0));
        }

        /// <summary>
        /// Takes the items of another definition of the same summary, e.g. of another variant.
        /// </summary>
        public void UpdateItems(SummaryDef other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            using (DeferLayoutChanged())
            {
                Items.Clear();
                foreach (var item in other.Items)
                {
                    Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Stores the shown items with their positions in the profile.
        /// </summary>
        public void SaveToProfile(ISettings profile)
        {
            if (profile == null)
            {
                throw new ArgumentNullException(nameof(profile));
            }

            profile.Clear(ItemsKey);
            foreach (var item in Items)
            {
                profile.AddToList(ItemsKey, item.Id);
                var itemProfile = profile.GetSubGroup(item.Id);
                itemProfile.Set(RowKey, item.Row.ToString(CultureInfo.InvariantCulture));
                itemProfile.Set(ColumnKey, item.Column.ToString(CultureInfo.InvariantCulture));
                itemProfile.Set(LabelLocationKey, item.LabelLocation.ToString());
                itemProfile.Set(MaxLinesKey, item.MaxLines.ToString(CultureInfo.InvariantCulture));
            }

            // An empty layout is stored as such, so it is not taken for a missing one.
            if (Items.Count == 0)
            {
                profile.Set(ItemsKey, string.Empty);
            }
        }

        /// <summary>
        /// Loads the shown items from the profile. Each stored id is matched to a designer item or
        /// else made by createItem; ids that give no item are skipped.
        /// </summary>
        /// <returns>false when the profile holds no layout.</returns>
        public bool TryLoadFromProfile(ISettings profile, Func<string, SummaryDefItem> createItem)
        {
            var ids = profile?.GetList(ItemsKey);
            if (ids == null)
            {
                return false;
            }

            using (DeferLayoutChanged())
            {
                Items.Clear();
                foreach (var id in ids.Where(x => !string.IsNullOrEmpty(x)))
                {
                    var item = DesignerItems.FirstOrDefault(x => x.Id == id) ?? createItem?.Invoke(id);
                    if (item == null)
                    {
                        continue;
                    }

                    var itemProfile = profile.GetSubGroup(id);
                    item.Row = itemProfile.GetInt32(RowKey, item.Row);
                    item.Column = itemProfile.GetInt32(ColumnKey, item.Column);
                    item.LabelLocation = itemProfile.GetEnum(LabelLocationKey, item.LabelLocation);
                    item.MaxLines = itemProfile.GetInt32(MaxLinesKey, item.MaxLines);
                    Items.Add(item);
                }
            }

            return true;
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Compared with the watched set, since a reset names no removed items.
            foreach (var item in _watchedItems.Where(x => !Items.Contains(x)).ToArray())
            {
                item.PropertyChanged -= Item_PropertyChanged;
                _watchedItems.Remove(item);
            }

            foreach (var item in Items.Where(x => x != null && !_watchedItems.Contains(x)))
            {
                item.PropertyChanged += Item_PropertyChanged;
                _watchedItems.Add(item);
            }

            OnLayoutChanged();
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(SummaryDefItem.Row):
                case nameof(SummaryDefItem.Column):
                case nameof(SummaryDefItem.LabelLocation):
                case nameof(SummaryDefItem.MaxLines):
                case nameof(SummaryDefItem.Label):
                    OnLayoutChanged();
                    break;
            }
        }

        private void OnLayoutChanged()
        {
            if (_deferCount > 0)
            {
                _layoutChangedPending = true;
                return;
            }

            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        private sealed class DeferScope : IDisposable
        {
            private SummaryDef _owner;

            public DeferScope(SummaryDef owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                var owner = _owner;
                _owner = null;
                if (owner != null && --owner._deferCount == 0 && owner._layoutChangedPending)
                {
                    owner._layoutChangedPending = false;
                    owner.OnLayoutChanged();
                }
            }
        }
    }
}
