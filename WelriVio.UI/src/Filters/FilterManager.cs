/*
 * Holds the filters of one ViewableCollection and decides which items pass: an item passes only
 * when every filter's Match accepts it. The manager listens to each filter's PropertyChanged.
 * Turning on a plain filter turns off the other plain filters, while groups combine with
 * everything by AND. Each IsEnabled or Predicate change refilters the collection when AutoRefresh
 * is set and raises FilterChanged. BeginEditorSession captures the current filter states and
 * groups them for an editor, and RevertChanges restores what was captured.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using WelriVio.UI.Data;
using WelriVio.Utility;

namespace WelriVio.UI.Filters
{
    /// <summary>
    /// The filters of one list. An item is shown when every enabled filter lets it through.
    /// Plain filters added directly are alternatives: enabling one disables the others. Any
    /// change re-filters the items unless AutoRefresh is off, and raises FilterChanged.
    /// </summary>
    public class FilterManager<T> : IFilterManager
    {
        /// <summary>
        /// The filtered list. RefreshFilter is called on it after changes, and the editor builds
        /// generated groups from all of its items, including hidden ones.
        /// </summary>
        private readonly ViewableCollection<T> _items;
        private readonly ObservableCollection<Filter<T>> _filters = new ObservableCollection<Filter<T>>();
        /// <summary>
        /// Set while DisableAlternatives turns other plain filters off, so their notifications do
        /// not each trigger a refresh.
        /// </summary>
        private bool _updating;

        public FilterManager(ViewableCollection<T> items)
        {
            _items = items ?? throw new ArgumentNullException(nameof(items));
        }

        public event EventHandler FilterChanged;

        public event EventHandler HasFiltersChanged;

        /// <summary>
        /// Lets the owner correct the tally shown in RelatedItemsTally.
        /// </summary>
        public event EventHandler<ItemTallyEventArgs> CalculateTally;

        /// <summary>
        /// When false, changes still raise FilterChanged but the items are not refiltered, so the
        /// owner must refresh them.
        /// </summary>
        public bool AutoRefresh { get; set; } = true;

        public IEnumerable<Filter<T>> Filters => _filters;

        public bool HasFilters => _filters.Count > 0;

        public string EnabledFiltersText
        {
            get
            {
                // A group's EnabledText lists its enabled non-"all" choices, and a plain filter's
                // falls back to its name. An enabled plain "Open" plus a group with "Red" and
                // "Blue" on gives "Open, Red, Blue".
                var texts = _filters.Where(x => x.IsEnabled && !string.IsNullOrEmpty(x.EnabledText)).Select(x => x.EnabledText).ToArray();
                return string.Join(", ", texts);
            }
        }

        /// <summary>
        /// "shown/total" while filters hide items, otherwise the number of items shown.
        /// </summary>
        public string RelatedItemsTally
        {
            get
            {
                // Handlers receive the collection's Count and the number of items including
                // filtered ones, and may replace either.
                var args = new ItemTallyEventArgs(_items.Count, _items.GetEnumerableIncludingFiltered().Count());
                CalculateTally?.Invoke(this, args);
                if (args.Count == null)
                {
                    return string.Empty;
                }

                // Count 12 with Total 40 gives "12/40". Total null or 12 gives "12". A null Count
                // gives an empty string.
                return args.Total == null || args.Total == args.Count
                    ? args.Count.Value.ToString(CultureInfo.CurrentCulture)
                    : string.Format(CultureInfo.CurrentCulture, "{0}/{1}", args.Count.Value, args.Total.Value);
            }
        }

        public Filter<T> AddFilter(Filter<T> filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }

            var hadFilters = HasFilters;
            _filters.Add(filter);
            filter.PropertyChanged += Filter_PropertyChanged;
            // Adding an enabled plain filter turns off the other plain filters, the same as
            // enabling it later would.
            if (filter.IsEnabled)
            {
                DisableAlternatives(filter);
            }

            // Raised only on the change from no filters to one. RemoveFilter raises it on the
            // change back to none.
            if (!hadFilters)
            {
                HasFiltersChanged?.Invoke(this, EventArgs.Empty);
            }

            // A disabled filter lets every item through, so only an enabled one changes the list.
            if (filter.IsEnabled)
            {
                OnFilterChanged();
            }

            return filter;
        }

        public FilterGroup<T> AddFilterGroup(string name, bool allowEnablingMultiple = false)
        {
            var group = new FilterGroup<T>(name, allowEnablingMultiple);
            AddFilter(group);
            return group;
        }

        public bool RemoveFilter(Filter<T> filter)
        {
            if (!_filters.Remove(filter))
            {
                return false;
            }

            filter.PropertyChanged -= Filter_PropertyChanged;
            if (!HasFilters)
            {
                HasFiltersChanged?.Invoke(this, EventArgs.Empty);
            }

            // Refreshes even when the removed filter was disabled.
            OnFilterChanged();
            return true;
        }

        public bool Match(T item)
        {
            // Disabled filters and disabled groups pass every item through Filter.Match, so only
            // enabled ones decide. With no filters, every item passes.
            return _filters.All(x => x.Match(item));
        }

        /// <summary>
        /// Opens an editing session over the filters: groups as they are, generated groups built
        /// from the current items, and the plain filters together as one unnamed group.
        /// </summary>
        public IFilterEditorSession BeginEditorSession()
        {
            return new EditorSession(this);
        }

        private void Filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_updating)
            {
                return;
            }

            if (e.PropertyName == nameof(Filter<T>.IsEnabled) && ((Filter<T>)sender).IsEnabled)
            {
                DisableAlternatives((Filter<T>)sender);
            }

            // Name and EnabledText changes do not refilter. A group raises Predicate when a child
            // changes without changing the group's own enabled state.
            if (e.PropertyName == nameof(Filter<T>.IsEnabled) || e.PropertyName == nameof(Filter<T>.Predicate))
            {
                OnFilterChanged();
            }
        }

        private static bool IsPlain(Filter<T> filter)
        {
            // Groups and generated groups are never alternatives to anything; only plain filters
            // exclude each other.
            return !(filter is IFilterGroup) && !(filter is GeneratedFilterGroup<T>);
        }

        private void DisableAlternatives(Filter<T> filter)
        {
            if (!IsPlain(filter))
            {
                return;
            }

            _updating = true;
            try
            {
                // With plain A enabled, enabling B turns A off here. A's notification is ignored,
                // so the switch to B causes a single refresh.
                foreach (var other in _filters.Where(x => x != filter && x.IsEnabled && IsPlain(x)).ToArray())
                {
                    other.IsEnabled = false;
                }
            }
            finally
            {
                _updating = false;
            }
        }

        private void OnFilterChanged()
        {
            if (AutoRefresh)
            {
                // Runs before FilterChanged, so listeners see the already refiltered list.
                _items.RefreshFilter();
            }

            FilterChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Captures states when constructed, so it must be created before the edits that
        /// RevertChanges should undo.
        /// </summary>
        private sealed class EditorSession : IFilterEditorSession
        {
            private readonly FilterManager<T> _manager;
            private readonly List<IFilterGroup> _groups = new List<IFilterGroup>();
            /// <summary>
            /// Enabled state at session start of each plain filter and each child of a FilterGroup.
            /// </summary>
            private readonly List<Tuple<IFilter, bool>> _initialStates = new List<Tuple<IFilter, bool>>();
            /// <summary>
            /// Each generated group with its SelectedValue at session start.
            /// </summary>
            private readonly List<Tuple<GeneratedFilterGroup<T>, object>> _initialSelections = new List<Tuple<GeneratedFilterGroup<T>, object>>();

            public EditorSession(FilterManager<T> manager)
            {
                _manager = manager;
                // Created at the first plain filter only, so the combined plain group sits at that
                // filter's position and is absent when there are none.
                PlainFilterGroup plainGroup = null;
                foreach (var filter in manager._filters)
                {
                    switch (filter)
                    {
                        case FilterGroup<T> group:
                            _groups.Add(group);
                            _initialStates.AddRange(group.Filters.Select(x => Tuple.Create((IFilter)x, x.IsEnabled)));
                            break;
                        case GeneratedFilterGroup<T> generated:
                            // Choices are built from every item, including those hidden by the
                            // current filters.
                            _groups.Add(generated.GenerateFilterGroup(manager._items.GetEnumerableIncludingFiltered().ToArray()));
                            _initialSelections.Add(Tuple.Create(generated, generated.SelectedValue));
                            break;
                        default:
                            if (plainGroup == null)
                            {
                                plainGroup = new PlainFilterGroup();
                                _groups.Add(plainGroup);
                            }

                            plainGroup.Items.Add(filter);
                            _initialStates.Add(Tuple.Create((IFilter)filter, filter.IsEnabled));
                            break;
                    }
                }
            }

            public IEnumerable<IFilterGroup> FilterGroups => _groups;

            public void RevertChanges()
            {
                // Disabling first and enabling last means that side effects of the first pass are
                // undone by the second. For example, a group turns its "all" filter on when its
                // last choice goes off, but turning the recorded choices back on disables their
                // alternatives again.
                foreach (var state in _initialStates.Where(x => !x.Item2))
                {
                    state.Item1.IsEnabled = false;
                }

                foreach (var state in _initialStates.Where(x => x.Item2))
                {
                    state.Item1.IsEnabled = true;
                }

                foreach (var selection in _initialSelections)
                {
                    // Only changed selections are restored, through a group regenerated from the
                    // current items.
                    if (!Equals(selection.Item1.SelectedValue, selection.Item2))
                    {
                        var items = _manager._items.GetEnumerableIncludingFiltered().ToArray();
                        if (selection.Item2 == null)
                        {
                            // A null recorded selection is restored by enabling the regenerated
                            // group's first "all" filter.
                            selection.Item1.GenerateFilterGroup(items).Filters.First(x => x.IsAllFilter).IsEnabled = true;
                        }
                        else
                        {
                            selection.Item1.EnableFilter(items, selection.Item2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The manager's plain filters shown as one unnamed single-choice group.
        /// </summary>
        private sealed class PlainFilterGroup : IFilterGroup
        {
            public List<Filter<T>> Items { get; } = new List<Filter<T>>();

            /// <summary>
            /// Matches DisableAlternatives, which keeps at most one plain filter enabled.
            /// </summary>
            public bool AllowEnablingMultiple => false;

            public string Name => string.Empty;

            public IEnumerable<IFilter> Filters => Items;

            /// <summary>
            /// Counts as enabled only when a choice other than "all" is on, the same rule
            /// FilterGroup uses for its own state.
            /// </summary>
            public bool IsEnabled => Items.Any(x => x.IsEnabled && !x.IsAllFilter);
        }
    }
}
