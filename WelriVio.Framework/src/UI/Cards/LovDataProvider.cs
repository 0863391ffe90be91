/*
 * Base class for list-of-values sources. A subclass supplies GetRecordsAsync, which runs a query.
 * GetItemsAsync passes it a clone of BaseQuery and, for a non-empty search term, keeps only the
 * records in which some search attribute contains the term.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.Data;
using WelriVio.Metadata;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Cards
{
    /// <summary>
    /// The records a list of values offers: those of its base query, narrowed to the ones whose
    /// search attributes contain the search term.
    /// </summary>
    public abstract class LovDataProvider
    {
        private readonly IEnumerable<string> _searchAttributes;

        protected ILogger Logger { get; }
        protected IMetadata Metadata { get; }
        protected IDataHandler DataHandler { get; }
        public EntityQuery BaseQuery { get; }

        protected LovDataProvider(ILogger logger, IMetadata metadata, IDataHandler dataHandler, EntityQuery baseQuery, IEnumerable<string> searchAttributes)
        {
            Logger = logger;
            Metadata = metadata;
            DataHandler = dataHandler;
            // A base query is required. A null search attribute list becomes empty, so a non-empty
            // search term then matches no record.
            BaseQuery = baseQuery ?? throw new ArgumentNullException(nameof(baseQuery));
            _searchAttributes = searchAttributes ?? Enumerable.Empty<string>();
        }

        protected abstract Task<EntityQueryResult> GetRecordsAsync(EntityQuery query, CancellationToken cancelToken);

        public async Task<IReadOnlyList<EntityRecord>> GetItemsAsync(string searchTerm, CancellationToken cancelToken)
        {
            // Each call hands the subclass a clone of BaseQuery, not BaseQuery itself.
            var result = await GetRecordsAsync(BaseQuery.Clone(), cancelToken);
            if (string.IsNullOrEmpty(searchTerm))
            {
                // An empty or null term returns every fetched record unfiltered.
                return result.Records;
            }

            // Filtering happens in memory, after all records of the base query have been fetched.
            return result.Records.Where(x => Matches(x, searchTerm)).ToList();
        }

        private bool Matches(EntityRecord record, string searchTerm)
        {
            // A record matches when any search attribute's value, as text, contains the term,
            // ignoring case. For example, "ab" matches "Cable", where IndexOf is 1. A null value
            // compares as null, which is not >= 0, so it does not match.
            return _searchAttributes.Any(attribute =>
                ((RowBase)record.Row)[attribute]?.ToString()?.IndexOf(searchTerm, StringComparison.CurrentCultureIgnoreCase) >= 0);
        }
    }
}
