/*
 * Describes a query source as a projection, a record type and an optional entity set name. The
 * factory methods look the record type up in the metadata and return null when it is missing. A
 * source built from an entity set also holds the set's filter as a JsonWhereExpression, which
 * ToQueryExpression puts into the WHERE of a select over every data column. Sameness is judged by
 * type, projection, entity and set name, and change detection by the table.
 */
using System;
using System.Linq;
using WelriVio.AppData.Database.Expressions;
using WelriVio.AppData.Expressions;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Metadata;

namespace WelriVio.AppData
{
    /// <summary>
    /// Where the records of a query come from: an entity of a projection, optionally through one
    /// of its entity sets, whose offline filter then narrows every query.
    /// </summary>
    public class EntityDataSource
    {
        /// <summary>
        /// Set only when the source is built from an entity set that has a filter; otherwise
        /// ToQueryExpression writes no WHERE.
        /// </summary>
        private readonly JsonWhereExpression _entitySetWhereExpression;

        public IMetadata Metadata { get; }
        public string ProjectionName { get; }
        public RecordType RecordType { get; }
        public string EntityName => RecordType.Name;
        public IMetaTable Table => RecordType.Table;
        public string EntitySetName { get; set; }

        protected internal EntityDataSource(IMetadata metadata, string projectionName, RecordType recordType)
        {
            // Metadata and record type are required; projectionName is not checked.
            Metadata = metadata ?? throw new ArgumentNullException(nameof(metadata));
            ProjectionName = projectionName;
            RecordType = recordType ?? throw new ArgumentNullException(nameof(recordType));
        }

        private EntityDataSource(IMetadata metadata, string projectionName, RecordType recordType, string entitySetName, Newtonsoft.Json.Linq.JObject filter)
            : this(metadata, projectionName, recordType)
        {
            EntitySetName = entitySetName;
            if (filter != null)
                _entitySetWhereExpression = new JsonWhereExpression(this, filter);
        }

        /// <summary>
        /// Null when the projection has no such entity or structure.
        /// </summary>
        public static EntityDataSource FromEntity(IMetadata metadata, string projectionName, string entityName)
        {
            // A null metadata also gives null rather than an exception.
            var recordType = metadata?.GetRecordType(projectionName, entityName);
            return recordType == null ? null : new EntityDataSource(metadata, projectionName, recordType);
        }

        /// <summary>
        /// Null when the projection has no such entity set.
        /// </summary>
        public static EntityDataSource FromEntitySet(IMetadata metadata, string projectionName, string entitySetName)
        {
            var contains = metadata?.FindContains(projectionName, entitySetName);
            var recordType = contains?.Entity == null ? null : metadata.GetRecordType(projectionName, contains.Entity);
            // The contains entry supplies both the entity and the filter; an entry without an
            // entity gives null.
            return recordType == null ? null : new EntityDataSource(metadata, projectionName, recordType, entitySetName, contains.Filter);
        }

        public ArrayDataSource SelectArray(RemoteRow row, string arrayPropertyName) => ArrayDataSource.Create(this, row, arrayPropertyName);

        /// <summary>
        /// Selects every column of the entity from the source, filtered by the entity set's
        /// offline filter.
        /// </summary>
        internal virtual QueryExpression ToQueryExpression(string fromAlias)
        {
            // With alias t0, each column is read as t0.Name and named Name; with no alias, it is
            // read as plain Name.
            var prefix = fromAlias == null ? string.Empty : fromAlias + ".";
            var columns = Table.DataMembers.Select(x => WeltadorExpression.ResultColumn(WeltadorExpression.VarAccess(prefix + x.PropertyName), x.PropertyName));
            return WeltadorExpression.Query(WeltadorExpression.From(EntityName, fromAlias), null, _entitySetWhereExpression?.Expression, null, false, columns.ToArray());
        }

        public virtual bool IsTheSameAs(EntityDataSource dataSource)
        {
            // The exact runtime type must match, so a subclass never matches a base instance. Only
            // the set name is compared, not the filter, so a source built from an entity and one
            // built from a set of that entity differ.
            return dataSource != null
                && dataSource.GetType() == GetType()
                && dataSource.ProjectionName == ProjectionName
                && dataSource.EntityName == EntityName
                && dataSource.EntitySetName == EntitySetName;
        }

        /// <summary>
        /// False when there is no table or no change set.
        /// </summary>
        public bool IsEffectedByChangeSet(DataChangeSet changeSet) => Table != null && changeSet != null && changeSet.HasChanges(Table);

        /// <summary>
        /// E.g. Proj.Set for a source built from a set, Proj.Entity otherwise.
        /// </summary>
        public override string ToString() => ProjectionName + "." + (EntitySetName ?? EntityName);
    }
}
