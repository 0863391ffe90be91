using WelriVio.Database;
using System;
using System.Collections.Concurrent;
using Cpi = WelriVio.Metadata.Cpi;

namespace WelriVio.Metadata
{
    /// <summary>
    /// Represents metadata for an entity or a <see cref="WelriVio.Metadata.Cpi.CpiStructure">structure.</see>
    /// </summary>
    public abstract class RecordType
    {
        /// <summary>
        /// Returns true if the current instance represents an ordinary entity,
        /// and false otherwise.
        /// </summary>
        public abstract bool IsEntity { get; }

        protected abstract Cpi.CpiAttribute GetCpiAttribute(string attributeName);

        /// <summary>
        /// Returns the <see cref="IMetadata"/> that contains this object.
        /// </summary>
        protected IMetadata Metadata { get; }

        public string ProjectionName { get; }

        /// <summary>
        /// Returns the local table that corresponds to a <see cref="Cpi.CpiEntity"/>
        /// or a <see cref="Cpi.CpiStructure"/>.
        /// </summary>
        public IMetaTable Table { get; }

        /// <summary>
        /// Returns the name of a <see cref="Cpi.CpiEntity"/> or a <see cref="Cpi.CpiStructure"/>.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the RecordType for a given projection and entity name.
        /// </summary>
        public static RecordType Get(IMetadata metadata, string projectionName, string entityName)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException(nameof(metadata));
            }

            // The cast keeps only entity results; a name that resolves to a structure yields null
            // here.
            return metadata.GetRecordType(projectionName, entityName) as EntityInfo;
        }

        internal static RecordType Create(IMetadata metadata, string projectionName, string recordTypeName)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException(nameof(metadata));
            }

            if (recordTypeName == null)
            {
                throw new ArgumentNullException(nameof(recordTypeName));
            }

            // Entities are looked up before structures, so if a name matches both, an EntityInfo
            // is created.
            var entity = metadata.FindEntity(projectionName, recordTypeName);
            if (entity != null)
            {
                return new EntityInfo(metadata, projectionName, entity);
            }

            var structure = metadata.FindStructure(projectionName, recordTypeName);
            if (structure != null)
            {
                return new StructureInfo(metadata, projectionName, structure, recordTypeName);
            }

            // Null means the name is neither an entity nor a structure in this projection.
            return null;
        }

        readonly ConcurrentDictionary<string, AttributeInfo> _attributes = new ConcurrentDictionary<string, AttributeInfo>();

        protected RecordType(IMetadata metadata, string projectionName, string recordTypeName)
        {
            Metadata = metadata;
            ProjectionName = projectionName;
            // The table is resolved once, here, and reused for every attribute lookup.
            Table = metadata.GetTableForEntityName(recordTypeName);
            Name = recordTypeName;
        }

        public override string ToString() => Name;

        /// <summary>
        /// Gets an attribute of this record type.
        /// </summary>
        public AttributeInfo GetAttribute(string attributeName)
        {
            // Null or empty names return null here before reaching the dictionary, so they are
            // never cached and a null key never reaches GetOrAdd.
            if (String.IsNullOrEmpty(attributeName))
            {
                return null;
            }

            // Concurrent callers may each run CreateAttributeInfo, but only one result is kept for
            // each name. A null result is cached too, so an unknown name keeps returning null
            // without rebuilding.
            return _attributes.GetOrAdd(attributeName, CreateAttributeInfo);
        }

        AttributeInfo CreateAttributeInfo(string attributeName)
        {
            // The attribute from GetCpiAttribute is fetched even when the table has no matching
            // member, in which case no AttributeInfo is built.
            var cpiAttribute = GetCpiAttribute(attributeName);
            var metaDataMember = Table.FindMemberByPropertyName(attributeName);
            if (metaDataMember == null)
            {
                // A property with no table member yields null, and that null is cached by
                // GetAttribute.
                return null;
            }
            return new AttributeInfo(Metadata, this, attributeName, cpiAttribute, metaDataMember);
        }
    }
}
