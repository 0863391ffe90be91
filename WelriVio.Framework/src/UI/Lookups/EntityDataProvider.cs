/*
 * Supplies lookup records by passing each query and its cancellation token straight to the data
 * handler and returning its result unchanged; all construction arguments go to the base provider.
 */
using WelriVio.AppData;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Cards;
using WelriVio.Metadata;
using WelriVio.UI.Lists;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity;

namespace WelriVio.Framework.UI.Lookups
{
    internal sealed class EntityDataProvider : LovDataProvider
    {
        public EntityDataProvider(ILogger logger, IMetadata metadata, IDataHandler dataHandler,
            EntityQuery baseQuery, IEnumerable<string> searchAttributes) :
            base(logger, metadata, dataHandler, baseQuery, searchAttributes) { }

        protected override async Task<EntityQueryResult> GetRecordsAsync(EntityQuery query,
            System.Threading.CancellationToken cancelToken)
        {
            // No filtering or paging is added here; cancellation reaches the data handler through
            // the token.
            return await DataHandler.GetRecordsAsync(query, cancelToken);
        }
    }
}
