/*
 * Describes one entity of a projection as a record type, holding its CPI definition and sync
 * policy. It also works out, once, which entities its cached data depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Metadata
{
    public sealed class EntityInfo : RecordType
    {
        public CpiEntity CpiEntity { get; }
        public EntitySyncPolicy SyncPolicy { get; }

        public override bool IsEntity => true;

        public static EntityInfo Get(IMetadata metadata, string projectionName, string entityName)
        {
            // Returns null when the name resolves to a record type that is not an entity.
            return RecordType.Get(metadata, projectionName, entityName) as EntityInfo;
        }

        internal EntityInfo(IMetadata metadata, string projectionName, CpiEntity entity)
            : base(metadata, projectionName, entity.Name)
        {
            CpiEntity = entity;
            SyncPolicy = metadata.GetEntitySyncPolicy(entity.Name);
        }

        private string[] _cacheDependencies;

        /// <summary>
        /// Computed on the first call and kept in _cacheDependencies for later calls.
        /// </summary>
        public IEnumerable<string> GetCacheDependencies()
        {
            if (_cacheDependencies == null)
            {
                var into = new HashSet<string>();
                AddCacheDependencies(Name, into);
                
                _cacheDependencies = into.ToArray();
            }

            return _cacheDependencies;
        }

        /// <summary>
        /// Adds the entity and, if it is a view, recursively adds its LU dependencies. The set
        /// doubles as the visited list, so a name already present is not expanded again and cycles
        /// end. A name is added only when FindEntity finds it in this projection, while the view
        /// test also checks the app's sync entities. Example: a view V with dependencies A and B,
        /// both in the projection, gives {V, A, B}.
        /// </summary>
        private void AddCacheDependencies(string entityName, HashSet<string> into)
        {
            CpiEntity syncEntity = null;
            Metadata.CpiMetaData.App?.SyncEntities?.Entities?.TryGetValue(entityName, out syncEntity);

            var cpiEntity = Metadata.FindEntity(ProjectionName, entityName);
            var isView = (syncEntity?.IsView() == true || (cpiEntity?.IsView() == true));

            if (cpiEntity != null
                && !into.Contains(entityName))
            {
                into.Add(entityName);
                
                if (isView && cpiEntity.LuDependencies != null)
                {
                    foreach (var luDependency in cpiEntity.LuDependencies)
                    {
                        AddCacheDependencies(luDependency, into);
                    }
                }
            }
        }

        public bool IsPrimaryKeyAttribute(string attributePath)
        {
            return CpiEntity.Keys != null && CpiEntity.Keys.Contains(attributePath);
        }

        /// <summary>
        /// Returns null for an unknown attribute name.
        /// </summary>
        protected override CpiAttribute GetCpiAttribute(string attributeName)
        {
            CpiAttribute cpiAttribute;

            if (CpiEntity.Attributes.TryGetValue(attributeName, out cpiAttribute))
            {
                return cpiAttribute;
            }

            return null;
        }
    }
}
