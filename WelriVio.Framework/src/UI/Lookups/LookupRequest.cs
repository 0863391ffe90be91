using WelriVio.UI.Lists;
using WelriVio.UI.Summaries;
using WelriVio.UI.Data;
using WelriVio.Utility;
using System;
using WelriVio.Framework.UI.Cards;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace WelriVio.Framework.UI.Lookups
{
    /// <summary>
    /// Describes a request to the view or viewmodel lookup providers.
    /// 
    /// Typically requestors will create a request instance for the required type of lookup,
    /// set its available properties and then pass it to the provider for activation.
    /// </summary>
    public class LookupRequest
    {
        /// <summary>
        /// Gets or sets a title to be applied to the lookup.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the lookup list layout name.
        /// </summary>
        public string LayoutName { get; set; }

        /// <summary>
        /// Gets or sets the card definition to use for the item detail pane.
        /// </summary>
        public CardDef CardDef { get; set; }

        /// <summary>
        /// Gets or sets the summary definition to use for the item detail pane.
        /// </summary>
        public SummaryDef SummaryDef { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether null values are acceptable.
        /// </summary>
        public bool AllowNull { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether unknown values are acceptable.
        /// </summary>
        public bool AllowUnknown { get; set; }

        /// <summary>
        /// Gets or sets the "unknown" item. Default value is provided if null.
        /// </summary>
        public string UnknownItem { get; set; }

        /// <summary>
        /// Gets or sets the items to which the lookup is limited.
        /// </summary>
        public IEnumerable Items { get; set; }

        /// <summary>
        /// Gets or sets filters.
        /// </summary>
        public IEnumerable<LookupFilter> Filters { get; set; }

        /// <summary>
        /// Gets or sets the currently selected item.
        /// </summary>
        public object SelectedItem { get; set; }

        /// <summary>
        /// Gets the type of value on which this request should operate.
        /// </summary>
        public Type Type { get; protected set; }

        /// <summary>
        /// A function to use if the list to present should be grouped.
        /// </summary>
        public Func<object, string> GroupSelector { get; set; }

        /// <summary>
        /// Gets or sets the optional data provider for this request.
        /// </summary>
        public Func<LookupQuery, IDataLoader> DataProvider { get; set; }

        /// <summary>
        /// Gets or sets the optional predicate used to detect the currently selected item.
        /// 
        /// This will be used to highlight and scroll-to the item in the lookup list when
        /// it is shown.
        /// </summary>
        public Predicate<object> SelectedItemPredicate { get; set; }

        /// <summary>
        /// True if the lookup should query the data provider when the search text changes.
        /// Default: false
        /// </summary>
        public bool QueryOnSearch { get; set; }

        /// <summary>
        /// True if the lookup should only query data when searching.
        /// 
        /// If both Filters and QueryOnSearch are specified, Filters takes precedence.
        /// Default: false
        /// </summary>
        public bool QuerySearchOnly { get; set; }

        /// <summary>
        /// True if the lookup should query the data provider when the active filter changes.
        /// Default: false
        /// </summary>
        public bool QueryOnFilter { get; set; }

        /// <summary>
        /// Gets or sets the sortOptions to be applied to the lookup.
        /// </summary>
        public IEnumerable<ListSortOption> SortOptions { get; set; }        

        /// <summary>
        /// The quick add item settings to be applied to the lookup
        /// </summary>
        /// <remarks>
        /// NOTE: Set only when the lookup is configured with quick items
        /// </remarks>
        public QuickItemSettings QuickItemSettings { get; set; }
        
        public ISettings Settings { get; set; }

        /// <summary>
        /// Takes a set of strings and a cancellation token and returns the matching items
        /// asynchronously.
        /// </summary>
        public Func<IEnumerable<string>, CancellationToken, Task<IEnumerable>> ItemRetriever { get; set; }
        
        /// <summary>
        /// Retrieves the key/id for the selected item. This key should match the property value.
        /// </summary>
        public Func<object, string> SelectedItemIdRetriever { get; set; }

        /// <summary>
        /// Retrieves the key/id for an item. This key should match the property value.
        /// </summary>
        public Func<object, string> ItemIdRetriever { get; set; }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        protected LookupRequest()
        {
            // The default compares by reference against SelectedItem as it is at call time, not at
            // construction, so a later change to SelectedItem is followed. Replace it when items
            // are recreated copies.
            SelectedItemPredicate = x => x == SelectedItem;
        }
    }

    /// <summary>
    /// Represents a filter that can be applied to a lookup list.
    /// </summary>
    public class LookupFilter
    {
        /// <summary>
        /// Gets or sets the name of the filter.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the predicate to be used for filtering objects.
        /// </summary>
        public Predicate<object> Predicate { get; set; }

        /// <summary>
        /// Gets the tag for this <see cref="LookupFilter"/> instance.
        /// This allows custom data to be associated with the filter in order
        /// to distinguish otherwise similarly named filters. An example
        /// of this would be lookup filters that are language specific and
        /// are identified by using a LanguageCode as the predicate.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Gets the display name to show in views.
        /// </summary>
        public override string ToString()
        {
            // Views show the filter by its name, so a null Name shows as empty.
            return Name;
        }
    }

    /// <summary>
    /// Represents a filter that can be applied to a lookup list, with a preset
    /// base object type so all predicates can be specified typed rather than casting.
    /// </summary>
    public class LookupFilter<T> : LookupFilter
    {
        /// <summary>
        /// Gets the predicate to be used for filtering objects.
        /// </summary>
        public new Predicate<T> Predicate
        {
            get
            {
                // A fresh wrapper is returned on each get, so two reads never compare equal as
                // delegates.
                return base.Predicate == null
                           ? null
                           : x => base.Predicate((object)x);
            }

            set
            {
                // The stored untyped predicate rejects any object that is not a T rather than
                // throwing on the cast, so a mixed list is filtered safely.
                base.Predicate = value == null
                                 ? null
                                 : x => x is T && value((T)x);
            }
        }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public static LookupFilter<T> Create(string name, Predicate<T> predicate)
        {
            // Assigning through the typed property wraps the predicate for the base untyped form.
            return new LookupFilter<T>
                   {
                       Name = name,
                       Predicate = predicate,
                   };
        }
    }

    /// <summary>
    /// Represents a "query" to a lookup provider.
    /// </summary>
    public class LookupQuery
    {
        /// <summary>
        /// Gets or sets the value that the user has searched the list for.
        /// </summary>
        public string SearchTerm { get; set; }

        /// <summary>
        /// Gets or sets the filter to be applied to the query. Optional.
        /// </summary>
        public LookupFilter Filter { get; set; }

        /// <summary>
        /// List of Sort Options that has been selected in the lookup page.
        /// </summary>
        public IList<ListSortOption> SortOptions { get; } = new List<ListSortOption>();
    }
}
