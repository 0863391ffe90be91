/*
 * Keeps a set of child filters consistent and exposes them as one combined filter. Child filters
 * report changes through PropertyChanged, and the handler applies the single-choice rule: enabling
 * one child turns the others off, and turning off the last child turns on the "all" child.
 * UpdateState then recomputes the group's EnabledText and IsEnabled from the enabled children that
 * are not "all". While the group is enabled, its predicate requires an item to pass every enabled
 * child.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace WelriVio.UI.Filters
{
    /// <summary>
    /// Filters offered together under one name. Unless several may be enabled, enabling one
    /// filter disables the others, and disabling the last one enables the "all" filter. The group
    /// is enabled while a filter other than "all" is enabled, and then lets through items that
    /// match every enabled filter.
    /// </summary>
    public class FilterGroup<T> : Filter<T>, IFilterGroup
    {
        /// <summary>
        /// The child filters. Each child that is added gets the PropertyChanged handler, and
        /// removing a child detaches it.
        /// </summary>
        private readonly ObservableCollection<Filter<T>> _filters = new ObservableCollection<Filter<T>>();
        /// <summary>
        /// Set while the handler changes other children, so notifications from those changes are
        /// ignored and state is recomputed once afterward.
        /// </summary>
        private bool _updating;

        public FilterGroup(string name) : this(name, false)
        {
        }

        public FilterGroup(string name, bool allowEnablingMultiple) : base(name)
        {
            AllowEnablingMultiple = allowEnablingMultiple;
            // The predicate reads the children on each call, so it is never null and the group
            // never counts as an "all" filter.
            Predicate = MatchEnabledFilters;
        }

        public bool AllowEnablingMultiple { get; }

        /// <summary>
        /// Each read wraps the same live collection in a new read-only view.
        /// </summary>
        public ReadOnlyObservableCollection<Filter<T>> Filters => new ReadOnlyObservableCollection<Filter<T>>(_filters);

        IEnumerable<IFilter> IFilterGroup.Filters => _filters;

        public override bool IsAllFilter => false;

        public Filter<T> AddFilter(string name)
        {
            return AddFilter(new Filter<T>(name));
        }

        public Filter<T> AddFilter(string name, Predicate<T> predicate)
        {
            return AddFilter(new Filter<T>(name, predicate));
        }

        public Filter<T> AddFilter(Filter<T> filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }

            _filters.Add(filter);
            filter.PropertyChanged += Filter_PropertyChanged;
            // The new filter is already in the list when the others are disabled. _updating is not
            // set here, so each of those changes reaches the handler, which sees this filter
            // enabled and does not turn "all" back on.
            if (filter.IsEnabled)
            {
                OnFilterEnabled(filter);
            }

            UpdateState();
            return filter;
        }

        public bool RemoveFilter(Filter<T> filter)
        {
            if (!_filters.Remove(filter))
            {
                return false;
            }

            // UpdateState recomputes the text and enabled state from the children that remain.
            filter.PropertyChanged -= Filter_PropertyChanged;
            UpdateState();
            return true;
        }

        private bool MatchEnabledFilters(T item)
        {
            var enabled = _filters.Where(x => x.IsEnabled).ToArray();
            // With enabled children A (x > 5) and B (x even), item 8 passes and 7 fails. With no
            // enabled child, every item passes. A nested group's predicate is its own
            // MatchEnabledFilters.
            return enabled.Length == 0 || enabled.All(x => x.IsAllFilter || x.Predicate == null || x.Predicate(item));
        }

        private void Filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_updating)
            {
                return;
            }

            var filter = (Filter<T>)sender;
            if (e.PropertyName == nameof(IsEnabled))
            {
                // Suppresses the notifications from the children changed below, so the handler
                // does not react to its own cascade.
                _updating = true;
                try
                {
                    if (filter.IsEnabled)
                    {
                        OnFilterEnabled(filter);
                    }
                    else if (!AllowEnablingMultiple && !_filters.Any(x => x.IsEnabled))
                    {
                        // The first "all" child is turned on once no child is enabled. A group
                        // without an "all" child is left with none enabled.
                        var allFilter = _filters.FirstOrDefault(x => x.IsAllFilter);
                        if (allFilter != null)
                        {
                            allFilter.IsEnabled = true;
                        }
                    }
                }
                finally
                {
                    _updating = false;
                }

                // Runs after _updating is cleared, once for each outside change.
                UpdateState();
            }
            else if (e.PropertyName == nameof(Predicate) || e.PropertyName == nameof(Name) || e.PropertyName == nameof(EnabledText))
            {
                UpdateState();
                // The group's predicate reads its filters, so listeners re-apply it.
                OnPropertyChanged(nameof(Predicate));
            }
        }

        private void OnFilterEnabled(Filter<T> filter)
        {
            if (AllowEnablingMultiple)
            {
                return;
            }

            // Example: when B is enabled in a group with "all" and A on, both are turned off here.
            foreach (var other in _filters.Where(x => x != filter && x.IsEnabled).ToArray())
            {
                other.IsEnabled = false;
            }
        }

        private void UpdateState()
        {
            var enabled = _filters.Where(x => x.IsEnabled && !x.IsAllFilter).ToArray();
            // With enabled children A (EnabledText "Red") and B, this gives "Red, B". With none,
            // it gives null, so the group's EnabledText falls back to its Name.
            EnabledText = enabled.Length == 0 ? null : string.Join(", ", enabled.Select(x => x.EnabledText));
            if (IsEnabled != enabled.Length > 0)
            {
                IsEnabled = enabled.Length > 0;
            }
            else
            {
                // The enabled state did not change, for example when switching from A to B. The
                // Predicate notification alone tells listeners to filter again.
                OnPropertyChanged(nameof(Predicate));
            }
        }

        protected override void OnIsEnabledChanged()
        {
            base.OnIsEnabledChanged();
            // Disabling the group from outside turns it back to "all".
            if (!IsEnabled && !_updating && _filters.Any(x => x.IsEnabled && !x.IsAllFilter))
            {
                // Each of these passes through Filter_PropertyChanged, and in a single-choice
                // group the last one turns the "all" child on.
                foreach (var filter in _filters.Where(x => x.IsEnabled && !x.IsAllFilter).ToArray())
                {
                    filter.IsEnabled = false;
                }
            }
        }
    }
}
