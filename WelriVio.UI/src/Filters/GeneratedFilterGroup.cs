/*
 * Builds a single-choice filter group from the distinct values found in a set of items, led by an
 * "all" filter. Enabling a value filter through FilterIsEnabledChanged records it as the selection
 * and sets a predicate matching that value, and enabling the all filter clears both.
 * GenerateFilterGroup reads the remembered selection again, so a regenerated group keeps the same
 * value enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Utility;

namespace WelriVio.UI.Filters
{
    public class GeneratedFilterGroup<T> : Filter<T>
    {
        public object SelectedValue => _selectedFilter?.Value;

        public bool IncludeNullValue { get; set; } = true;

        public GeneratedFilterGroup(string name, Func<T, object> valuePropertySelector, Func<T, string> labelPropertySelector = null, string labelForAllFilter = null) : base(name ?? string.Empty)
        {
            _valuePropertySelector = valuePropertySelector;
            _labelPropertySelector = labelPropertySelector;
            _labelForAllFilter = labelForAllFilter;
        }

        internal void FilterIsEnabledChanged(GeneratedFilter<T> filter)
        {
            // Only enabling is handled; a filter being disabled changes nothing here.
            if (filter.IsEnabled)
            {
                if (filter.IsAllFilter)
                {
                    EnabledText = null;
                    IsEnabled = false;
                    _selectedFilter = null;
                    OnPropertyChanged(nameof(SelectedValue));
                    Predicate = null;
                }
                else
                {
                    EnabledText = filter.Name;
                    _selectedFilter = filter;
                    OnPropertyChanged(nameof(SelectedValue));
                    // object.Equals compares boxed values by value, so a boxed int 3 from an item
                    // matches a filter value of 3. The lambda captures the filter itself, not the
                    // field.
                    Predicate = x => Equals(_valuePropertySelector(x), filter.Value);
                    IsEnabled = true;
                }
            }
        }

        public virtual FilterGroup<T> GenerateFilterGroup(IEnumerable<T> items)
        {
            var filterGroup = new FilterGroup<T>(Name);
            // With no value selector or no items, the group returned is empty, without even an all
            // filter.
            if (_valuePropertySelector != null && items != null)
            {
                // Distinct uses default equality, and the label step below rescans all items for
                // each distinct value.
                var valueEnumeration = items.Select(x => _valuePropertySelector(x)).Distinct();
                var filterTuples = new List<Tuple<string, object>>();
                foreach (var filterValue in valueEnumeration)
                {
                    if (IncludeNullValue || filterValue != null)
                    {
                        var filterLabel = filterValue?.ToString() ?? string.Empty;
                        if (_labelPropertySelector != null)
                        {
                            // A label is used only when the matching items agree on exactly one
                            // non-empty label. Value 5 labelled "Five" twice shows "Five", but
                            // labels "Five" and "V" fall back to "5".
                            var labels = items.Where(item => Equals(_valuePropertySelector(item), filterValue)).Select(item => _labelPropertySelector(item)).Where(label => !string.IsNullOrEmpty(label)).Distinct().ToArray();
                            if (labels.Length == 1)
                            {
                                filterLabel = labels[0];
                            }
                        }

                        filterTuples.Add(Tuple.Create(filterLabel, filterValue));
                    }
                }

                var allFilter = new GeneratedFilter<T>(this, _labelForAllFilter);
                // If the remembered value no longer appears in items, neither this filter nor any
                // value filter starts enabled.
                allFilter.IsEnabled = _selectedFilter == null;
                filterGroup.AddFilter(allFilter);
                // false sorts before true, so a null-valued filter comes right after the all
                // filter, and the rest follow by label.
                foreach (var filterTuple in filterTuples.OrderBy(x => x.Item2 != null).ThenBy(x => x.Item1))
                {
                    if (_selectedFilter != null && Equals(filterTuple.Item2, _selectedFilter.Value))
                    {
                        var selectedFilter = new GeneratedFilter<T>(this, filterTuple.Item1, filterTuple.Item2);
                        selectedFilter.IsEnabled = true;
                        filterGroup.AddFilter(selectedFilter);
                    }
                    else
                    {
                        filterGroup.AddFilter(new GeneratedFilter<T>(this, filterTuple.Item1, filterTuple.Item2));
                    }
                }
            }

            return filterGroup;
        }

        public void EnableFilter(IEnumerable<T> items, object value)
        {
            var viewableCollection = items as ViewableCollection<T>;
            if (viewableCollection != null)
            {
                // Items hidden by the current filtering are searched too, so a label can still be
                // found for a value that is filtered out.
                items = viewableCollection.GetEnumerableIncludingFiltered();
            }

            if (items == null && value == null)
            {
                // Neither this filter nor the one created below is stored here or added to any
                // group.
                var filter = new GeneratedFilter<T>(this, _labelForAllFilter);
                filter.IsEnabled = true;
                return;
            }

            var labelValue = value?.ToString() ?? string.Empty;
            if (items != null)
            {
                var item = items.FirstOrDefault(x => Equals(_valuePropertySelector(x), value));
                if (item != null && _labelPropertySelector != null)
                {
                    // Unlike GenerateFilterGroup, this takes the first matching item's label as it
                    // is, even when it is empty or null.
                    labelValue = _labelPropertySelector(item);
                }
            }

            var enabledFilter = new GeneratedFilter<T>(this, labelValue, value);
            enabledFilter.IsEnabled = true;
        }

        private readonly string _labelForAllFilter;
        private readonly Func<T, string> _labelPropertySelector;
        private readonly Func<T, object> _valuePropertySelector;
        private GeneratedFilter<T> _selectedFilter;
    }
}
