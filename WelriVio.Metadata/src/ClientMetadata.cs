/*
 * Builds the client-side metadata object from a CPI metadata blob and navigation data, and serves
 * per-projection lookups of record types, functions and actions. Each public Create overload first
 * turns its blob or CPI input into a CpiMetadata and a NavigationData, then passes both to
 * Create(cpi, navigation), which builds the instance with a null meta model; only
 * CreateWithMetaModel supplies one. The three lookup methods share one pattern: reject an empty
 * name, then GetOrAdd into a concurrent dictionary keyed by the projection name, a dot and the
 * requested name. Compare is static and ranks how two metadata instances differ by their client
 * lists.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using WelriVio.Database;
using WelriVio.Metadata.Cpi;
using WelriVio.Metadata.Navigation;
using WelriVio.Utility;

namespace WelriVio.Metadata
{
    public class ClientMetadata : IMetadata
    {
        public CpiMetadata CpiMetaData { get; }
        public NavigationData NavigationData { get; }
        public IMetaModel MetaModel { get; }

        /// <summary>
        /// Cache filled by GetRecordType, keyed by projection name, a dot and the record type name.
        /// </summary>
        private readonly ConcurrentDictionary<string, RecordType> _recordTypes = new ConcurrentDictionary<string, RecordType>();
        /// <summary>
        /// Keyed by "projection.functionFullName", so the same function name in two projections
        /// gets two entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, FunctionInfo> _functions = new ConcurrentDictionary<string, FunctionInfo>();
        /// <summary>
        /// Keyed by "projection.actionFullName", like _functions, so each projection gets its own
        /// entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, ActionInfo> _actions = new ConcurrentDictionary<string, ActionInfo>();
        
        /// <summary>
        /// Here the navigation data is derived from the parsed CPI itself rather than read from a
        /// separate blob.
        /// </summary>
        public static ClientMetadata Create(ILogger logger, MetadataBlob metadataBlob)
        {
            if (metadataBlob == null)
                throw new ArgumentNullException(nameof(metadataBlob));

            var cpiMetaData = CpiMetadata.Create(metadataBlob.Cpi);
            var navigationData = CreateNavigationData(logger, cpiMetaData);
            return Create(cpiMetaData, navigationData);
        }

        /// <summary>
        /// Reuses an already parsed CpiMetadata; the navigation blob is checked for null inside
        /// CreateNavigationData, not here.
        /// </summary>
        public static ClientMetadata Create(ILogger logger, CpiMetadata cpiMetadata, MetadataBlob navMetaDataBlob)
        {
            if (cpiMetadata == null)
                throw new ArgumentNullException(nameof(cpiMetadata));

            var navigationData = CreateNavigationData(logger, navMetaDataBlob, cpiMetadata);
            return Create(cpiMetadata, navigationData);
        }

        public static ClientMetadata Create(ILogger logger, CpiMetadata cpiMetadata)
        {
            if (cpiMetadata == null)
                throw new ArgumentNullException(nameof(cpiMetadata));

            var navigationData = CreateNavigationData(logger, cpiMetadata);
            return Create(cpiMetadata, navigationData);
        }

        /// <summary>
        /// Both blobs are required: the first supplies the CPI, and the second supplies the
        /// navigation data, which is built against that CPI.
        /// </summary>
        public static ClientMetadata Create(ILogger logger, MetadataBlob metadataBlob, MetadataBlob navMetaDataBlob)
        {
            if (metadataBlob == null)
                throw new ArgumentNullException(nameof(metadataBlob));
            
            if (navMetaDataBlob == null)
                throw new ArgumentNullException(nameof(navMetaDataBlob));

            var cpiMetaData = CpiMetadata.Create(metadataBlob.Cpi);
            var navigationData = CreateNavigationData(logger, navMetaDataBlob, cpiMetaData);
            return Create(cpiMetaData, navigationData);
        }

        /// <summary>
        /// Every other Create overload ends here, so each instance they return has a null
        /// MetaModel.
        /// </summary>
        public static ClientMetadata Create(
            CpiMetadata cpiMetaData,
            NavigationData navigationData)
        {
            if (cpiMetaData == null)
                throw new ArgumentNullException(nameof(cpiMetaData));

            if (navigationData == null)
                throw new ArgumentNullException(nameof(navigationData));

            return new ClientMetadata(cpiMetaData, navigationData, null);
        }

        /// <summary>
        /// As Create from one blob, with the meta model of the projections' entities and
        /// structures beside the tables of the app's database (CpiMetaModel).
        /// </summary>
        public static ClientMetadata CreateWithMetaModel(ILogger logger, MetadataBlob metadataBlob, IMetaModel databaseModel)
        {
            // Builds the metadata through the plain path first, then wraps its CPI and navigation
            // data in a second instance that also carries the meta model; the second instance
            // starts with empty lookup caches of its own.
            var metadata = Create(logger, metadataBlob);
            return new ClientMetadata(metadata.CpiMetaData, metadata.NavigationData, new CpiMetaModel(metadata.CpiMetaData, databaseModel));
        }

        internal ClientMetadata(
            CpiMetadata cpiMetaData,
            NavigationData navigationData,
            IMetaModel metaModel)
        {

            if (cpiMetaData == null)
                throw new ArgumentNullException(nameof(cpiMetaData));

            if (navigationData == null)
                throw new ArgumentNullException(nameof(navigationData));

            CpiMetaData = cpiMetaData;
            MetaModel = metaModel;
            NavigationData = navigationData;
        }

        private static NavigationData CreateNavigationData(ILogger logger, CpiMetadata metadata)
        {
            if (metadata == null)
                throw new InvalidDataException(nameof(metadata));

            return new NavigationData(logger, metadata);
        }

        private static NavigationData CreateNavigationData(ILogger logger, MetadataBlob navMetadataBlob, CpiMetadata metadata)
        {
            if (navMetadataBlob == null)
                throw new InvalidDataException(nameof(navMetadataBlob));

            return new NavigationData(logger, navMetadataBlob, metadata);
        }

        /// <summary>
        /// Returns NoChanges when both are null, and ProjectionChanges when only one is null or
        /// when either side has no client list. Otherwise the client arrays must be SequenceEqual,
        /// and each pair must then share the same Projection instance and Version; the first pair
        /// that fails this gives ProjectionChanges, while the first pair whose client Version
        /// strings differ ordinally gives ClientChanges. The scan stops at the first difference, so
        /// a client version change at index 0 followed by a projection change at index 1 yields
        /// ClientChanges.
        /// </summary>
        public static MetadataDifference Compare(IMetadata x, IMetadata y)
        {
            if (x == null && y == null)
                return MetadataDifference.NoChanges;

            if (x == null || y == null)
                return MetadataDifference.ProjectionChanges;

            if (x.CpiMetaData.Clients != null
                && y.CpiMetaData.Clients != null)
            {
                if (!x.CpiMetaData.Clients.SequenceEqual(y.CpiMetaData.Clients))
                {
                    return MetadataDifference.ProjectionChanges;
                }

                // SequenceEqual has already passed, so both arrays have the same length and
                // indexing y with x's length stays in range.
                for (var i = 0; i < x.CpiMetaData.Clients.Length; ++i)
                {
                    if (!ReferenceEquals(x.CpiMetaData.Clients[i].Projection, y.CpiMetaData.Clients[i].Projection)
                        || x.CpiMetaData.Clients[i].Projection.Version != y.CpiMetaData.Clients[i].Projection.Version)
                    {
                        return MetadataDifference.ProjectionChanges;
                    }

                    if (!string.Equals(x.CpiMetaData.Clients[i].Version, y.CpiMetaData.Clients[i].Version, StringComparison.Ordinal))
                    {
                        return MetadataDifference.ClientChanges;
                    }
                }
            }
            else
            {
                return MetadataDifference.ProjectionChanges;
            }

            return MetadataDifference.NoChanges;
        }

        public RecordType GetRecordType(string projectionName, string recordTypeName)
        {
            if (string.IsNullOrEmpty(recordTypeName))
                return null;

            // A null result from RecordType.Create is stored too, so a later request for the same
            // key returns the cached null.
            return _recordTypes.GetOrAdd(projectionName + "." + recordTypeName, CreateRecordType(projectionName, recordTypeName));
        }

        private RecordType CreateRecordType(string projectionName, string recordTypeName)
        {
            return RecordType.Create(this, projectionName, recordTypeName);
        }

        public FunctionInfo GetFunctionInfo(string projectionName, string functionFullName)
        {
            if (string.IsNullOrEmpty(functionFullName))
                return null;

            return _functions.GetOrAdd(projectionName + "." + functionFullName, CreateFunctionInfo(projectionName, functionFullName));
        }

        private FunctionInfo CreateFunctionInfo(string projectionName, string functionFullName)
        {
            // Example: "Order.Calc" gives entity "Order" and function "Calc"; "Calc" has one part
            // and is looked up as a projection-level function; "A.B.C" has three parts and is
            // passed whole with no entity.
            var nameParts = functionFullName.Split('.');
            return nameParts.Length == 2
                ? FunctionInfo.Create(this, projectionName, nameParts[0], nameParts[1])
                : FunctionInfo.Create(this, projectionName, null, functionFullName);
        }

        public ActionInfo GetActionInfo(string projectionName, string actionFullName)
        {
            if (string.IsNullOrEmpty(actionFullName))
                return null;

            // Shares the key scheme and null caching of GetFunctionInfo, in the separate _actions
            // dictionary.
            return _actions.GetOrAdd(projectionName + "." + actionFullName, CreateActionInfo(projectionName, actionFullName));
        }

        private ActionInfo CreateActionInfo(string projectionName, string actionFullName)
        {
            // Splits the name like CreateFunctionInfo: exactly two dot-separated parts mean entity
            // and action, and any other count passes the whole name with no entity.
            var nameParts = actionFullName.Split('.');
            return nameParts.Length == 2
                ? ActionInfo.Create(this, projectionName, nameParts[0], nameParts[1])
                : ActionInfo.Create(this, projectionName, null, actionFullName);
        }

        /// <summary>
        /// Parses only the CPI part of the blob into a CpiClientMetadata; no navigation data is
        /// built.
        /// </summary>
        public static CpiClientMetadata CreateClientMetaData(ILogger logger, MetadataBlob metadataBlob)
        {
            if (metadataBlob == null)
                throw new ArgumentNullException(nameof(metadataBlob));
            return CpiClientMetadata.Create(metadataBlob.Cpi);
        }

        /// <summary>
        /// Same as the overload above, but it takes the byte array directly instead of a
        /// MetadataBlob.
        /// </summary>
        public static CpiClientMetadata CreateClientMetaData(byte[] metadataBlob)
        {
            if (metadataBlob == null)
                throw new ArgumentNullException(nameof(metadataBlob));
            return CpiClientMetadata.Create(metadataBlob);
        }
    }
}
