/*
 * Builds table metadata for the entities and structures of every client projection in CpiMetadata,
 * and falls back to a base model for any other table. The constructor indexes record types by
 * table name. CreateTable turns each attribute whose data type maps to a column type into a member
 * read through the row indexer, and CreateRelations gives those tables no relations. Source and
 * row-type lookups go wholly to the base model, so they return null without one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Metadata
{
    /// <summary>
    /// The tables of the entities and structures of the metadata's projections: one table a record
    /// type (named as RemoteNaming.ToTableName gives it), rows are RemoteRows and every attribute
    /// of a simple type is a column read and written through the row's indexer. The tables of the
    /// app's database (the base model, when given) stand beside them.
    /// </summary>
    public sealed class CpiMetaModel : MetaModel
    {
        /// <summary>
        /// RowBase's indexer; each column member uses it with its attribute name as the index
        /// argument.
        /// </summary>
        private static readonly System.Reflection.PropertyInfo RowIndexer = typeof(RowBase).GetProperty("Item");

        /// <summary>
        /// Keyed case-insensitively by table name. Each value keeps the original record-type name
        /// beside its definition, and CreateTable needs both.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<string, ICpiTable>> _recordTypes = new Dictionary<string, KeyValuePair<string, ICpiTable>>(StringComparer.OrdinalIgnoreCase);
        private readonly IMetaModel _baseModel;

        public CpiMetaModel(CpiMetadata cpiMetadata, IMetaModel baseModel)
            : base(typeof(CpiMetadata))
        {
            _baseModel = baseModel;
            foreach (var projection in cpiMetadata.GetClients().Select(x => x.Projection).Where(x => x != null))
            {
                var recordTypes = (projection.Entities ?? new Dictionary<string, CpiEntity>()).Select(x => new KeyValuePair<string, ICpiTable>(x.Key, x.Value))
                    .Concat((projection.Structures ?? new Dictionary<string, CpiStructure>()).Select(x => new KeyValuePair<string, ICpiTable>(x.Key, x.Value)));
                foreach (var recordType in recordTypes)
                {
                    var tableName = RemoteNaming.ToTableName(recordType.Key);
                    // The first record type wins. Entities are added before structures within a
                    // projection, and earlier projections before later ones. A later record type
                    // whose name maps to the same table name, ignoring case, is dropped.
                    if (!_recordTypes.ContainsKey(tableName))
                        _recordTypes[tableName] = recordType;
                }
            }
        }

        public override MappingSource Source => _baseModel?.Source;

        public override string GetTableName(Type rowType) => _baseModel?.GetTableName(rowType);

        /// <summary>
        /// Record-type tables come first. Distinct then removes base-model names equal to them
        /// under the default, case-sensitive comparison.
        /// </summary>
        public override IEnumerable<string> GetTableNames() => _recordTypes.Keys.Concat(_baseModel?.GetTableNames() ?? Enumerable.Empty<string>()).Distinct().ToArray();

        protected override IMetaTable CreateTable(string tableName)
        {
            // Names that don't come from a projection go to the base model, or give null without
            // one.
            if (!_recordTypes.TryGetValue(tableName, out var recordType))
                return _baseModel?.GetTable(tableName);

            var attributes = (recordType.Value as CpiEntity)?.Attributes ?? (recordType.Value as CpiStructure)?.Attributes ?? new Dictionary<string, CpiAttribute>();
            // Only entities have keys, so every column of a structure is a non-key column.
            var keys = (recordType.Value as CpiEntity)?.Keys ?? new string[0];
            var members = new List<IMetaDataMember>();
            foreach (var attribute in attributes)
            {
                var columnType = ColumnType(attribute.Value.Datatype);
                // Structure, Entity and Collection attributes have no column type and are skipped.
                if (columnType == null)
                    continue;

                var isKey = keys.Contains(attribute.Key);
                // The ordinal is members.Count, not the attribute's position, so columns stay
                // numbered 0, 1, 2 without gaps after skipped attributes. A missing size or scale
                // becomes 0.
                members.Add(MetaDataMember.Create(RemoteNaming.ToColumnName(attribute.Key), attribute.Key, isKey, true, !isKey, attribute.Value.Size ?? 0,
                    attribute.Value.Scale ?? 0, null, null, false, isKey, isKey, default(TextFormats), default(DateFormats), default(NumberFormat), null,
                    members.Count, null, RowIndexer, attribute.Key, columnType, default(SyncRule), attribute.Value.Datatype == CpiDataType.Binary,
                    attribute.Value.Datatype == CpiDataType.LongText, false));
            }

            return MetaTable.Create(tableName, recordType.Key, MetaTableClass.Normal, TableImplementation.Physical, this, typeof(RemoteRow), members, null, null, null);
        }

        protected override IEnumerable<IMetaRelation> CreateRelations(IMetaTable table) =>
            _recordTypes.ContainsKey(table.TableName) ? Enumerable.Empty<IMetaRelation>() : _baseModel?.GetRelations(table) ?? Enumerable.Empty<IMetaRelation>();

        /// <summary>
        /// Any data type not listed falls to the default and is stored as string. Binary and Stream
        /// become byte arrays, and all four date and time kinds become DateTime?.
        /// </summary>
        private static Type ColumnType(CpiDataType dataType)
        {
            switch (dataType)
            {
                case CpiDataType.Number:
                    return typeof(double?);
                case CpiDataType.Integer:
                    return typeof(long?);
                case CpiDataType.Boolean:
                    return typeof(bool?);
                case CpiDataType.Timestamp:
                case CpiDataType.TimestampUtc:
                case CpiDataType.Date:
                case CpiDataType.Time:
                    return typeof(DateTime?);
                case CpiDataType.Binary:
                case CpiDataType.Stream:
                    return typeof(byte[]);
                case CpiDataType.Structure:
                case CpiDataType.Entity:
                case CpiDataType.Collection:
                    return null;
                default:
                    return typeof(string);
            }
        }
    }
}
