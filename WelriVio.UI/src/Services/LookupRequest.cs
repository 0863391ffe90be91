namespace WelriVio.UI.Services
{
	using Data;
	using Lookups;
	using Summaries;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Threading.Tasks;

	/// <summary>
	/// Description of a requested lookup request
	/// </summary>
	public class LookupRequest
	{
        private QuickItemSettings _quickItemSettings;

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>  </value>
		public string Title
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name of the summary layout to use for the lookup service.
		/// </summary>
		/// <value>  </value>
		public string LayoutName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether to allow null values in the provided collection
		/// </summary>
		/// <value>
		/// <c>true</c> if [allow null item]; otherwise, <c>false</c>.
		/// </value>
		public bool AllowNull
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether [allow unknown item]. 
		/// </summary>
		/// <value>
		/// <c>true</c> if [allow unknown item]; otherwise, <c>false</c>.
		/// </value>
		public bool AllowUnknown
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the unknown item.  This item is stuck in at the second slot in the list
		/// allowing customers to * out values or name unknown foreign keys.
		/// </summary>
		public string UnknownItem
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the items which will be shown in the lookup dialog and additionally on
		/// mobile as a hint for potential items in the lookup.
		/// </summary>
		/// <value>  </value>
		public IEnumerable Items
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the filters which are available on the lookup screen or mobile for 
		/// selection of specific subsets of the query.
		/// </summary>
		public IEnumerable<LookupFilter> Filters
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the selected item, which presents the object already selected in the lookup
		/// according to some criteria specified in <see cref="P:WelriVio.UI.Services.LookupRequest.SelectedItemPredicate" />.
		/// </summary>
		/// <value>  </value>
		public object SelectedItem
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the type of the items in the lookup.
		/// </summary>
		/// <value>  </value>
        public Type Type { get; protected set; }
        
		/// <summary>
		/// Gets or sets the group selector, which is used to generate data to the iphone client.
		/// </summary>
		/// <value>  </value>
		public Func<object, string> GroupSelector
		{
			get;
			set;
		}

        /// <summary>
		/// Gets or sets the data provider, which overrides the use of the <see cref="P:WelriVio.UI.Services.LookupRequest.Items" /> property.
		/// </summary>
		/// <value>  </value>
		public Func<LookupQuery, IDataLoader> DataProvider
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the selected item predicate, which is used to select exactly which item is the correct item
		/// in the drop down being selected.  Not used if the value of <see cref="P:WelriVio.UI.Services.LookupRequest.SelectedItem" /> is null.. and assumed
		/// to be just checking reference equality in <see cref="P:WelriVio.UI.Services.LookupRequest.SelectedItem" /> project
		/// by default.
		/// </summary>
		/// <value>  </value>
		public Predicate<object> SelectedItemPredicate
		{
			get;
			set;
		}

        /// <summary>
        /// Gets or sets a value indicating whether the query should be refreshed when the user performs a search.
        /// </summary>
        public bool QueryOnSearch
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the query should be refreshed when the user selects a search query.
        /// </summary>
        public bool QueryOnFilter
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the quick item settings.  This allows the user to create a new item in a dialog if the
		/// item's do not exist.
		/// </summary>
		/// <value>  </value>
        public QuickItemSettings QuickItemSettings
        {
            get
            {
                return this._quickItemSettings;
            }
            set
            {
                // The check reads Type, so Type must be set before this setter runs or it throws a
                // null reference; a null value is still checked against the type.
                if ( !typeof( ISummaryKey ).GetTypeInfo().IsAssignableFrom( this.Type.GetTypeInfo() ) )
                {
                    throw new InvalidCastException( "Quick Items functionality requires summary objects that implement ISummaryKey" );
                }

                this._quickItemSettings = value;
            }
        }

        /// <summary>
		/// Gets or sets a function which retrieves the summary for a collection of ISummaryKeys.
        /// </summary>
		/// <remarks>Generally required when not directly supplying the collection of item objects for the lookup</remarks>
		/// <value>A function which takes a summary key and outputtes a Task which returns a collection of items</value>
        public Func<IEnumerable<string>, Task<IEnumerable>> SummaryRetriever
        {
            get;
            set;
        }

        /// <summary>
        /// Protected constructor
        /// </summary>
        protected LookupRequest()
        {
            // The default compares by reference against the current SelectedItem, read each time
            // the predicate runs rather than captured at construction.
            this.SelectedItemPredicate = ( x =>
                {
                    return x == SelectedItem;
                } );
		}
	}

	/// <summary>
	/// A filter which determines whether or not an item makes the results to view on a
	/// lookup request
	/// </summary>
	public class LookupFilter
	{
		/// <summary>
		/// Gets or sets the name of this filter.
		/// </summary>
		/// <value> The name. </value>
		public string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the predicate for this filter, which can be used to filter
		/// results.
		/// </summary>
		/// <value> The filter. </value>
		public Predicate<object> Predicate
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the tag object.
		/// </summary>
		/// <value>The tag.</value>
		public object Tag
		{
			get;
			set;
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// The name is used as the display text of the filter, so a null name shows as nothing.
			return Name;
		}
	}

	/// <summary>
	/// Named filter with a given type
	/// </summary>
	/// <typeparam name="T">Type of the filter we are trying to apply by exclusion</typeparam>
	public class LookupFilter<T> : LookupFilter
	{
		/// <summary>
		/// Gets or sets the typed predicate, which actually does the work of filtering 
		/// objects.
		/// </summary>
		/// <value> The predicate. </value>
		public new Predicate<T> Predicate
		{
			get
			{
				if ( base.Predicate != null )
				{
					// The typed getter wraps the stored object predicate, so reading and setting
					// again nests another wrapper each time.
					return new Predicate<T>( x => base.Predicate( x ) );
				}
				return null;
			}
			set
			{
				// Items that are not of type T are excluded rather than cast, so a mixed list
				// never throws here; a null value clears the predicate.
				base.Predicate = value == null ? null : new Predicate<object>( x => x is T ? value( ( T )x ) : false );
			}
		}

		/// <summary>
		/// Creates a lookup filter from a name and a typed filter.
		/// </summary>
		/// <param name="name">The name of the lookup filter.</param>
		/// <param name="predicate">The filter.</param>
		/// <returns>
		/// A LookupFilter
		/// </returns>
		public static LookupFilter<T> Create(string name, Predicate<T> predicate)
		{
			return new LookupFilter<T>() { Name = name, Predicate = predicate };
		}
	}

	/// <summary>
	/// Query instance which retrieve results from the lookup
	/// </summary>
	public class LookupQuery
	{
		/// <summary>
		/// Gets or sets the search term.
		/// </summary>
		/// <value>
		/// The search term.
		/// </value>
		public string SearchTerm
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the currently selected filter.
		/// </summary>
		/// <value>
		/// The filter.
		/// </value>
		public LookupFilter Filter
		{
			get;
			set;
		}
	}
}
