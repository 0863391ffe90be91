/*
 * Shared base for a named call that may belong to an entity; subclasses supply its procedure name,
 * sync policy and LU dependency names. GetExpectedChangeSet collects the entity's table and each
 * dependency's table that metadata can resolve by name. AreResultsEffectedByChangeSet tests the
 * same kind of tables against a given change set.
 */
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Metadata
{
   public abstract class CallInfo
   {
      public abstract string ProcedureName { get; }

      public abstract ProcSyncPolicy SyncPolicy { get; }

      protected abstract string[] GetLuDependencies();

      protected IMetadata Metadata { get; }

      public EntityInfo Entity { get; }

      public string Name { get; }

      internal CallInfo(IMetadata metadata, EntityInfo entity, string name)
      {
         Metadata = metadata;
         Entity = entity;
         Name = name;
      }

      public DataChangeSet GetExpectedChangeSet()
      {
         DataChangeSet changeSet = new DataChangeSet();
         // Projection-level calls have no entity, so only their LU dependencies can add tables.
         if (Entity != null)
         {
            IMetaTable table = Metadata.GetTableForEntityName(Entity.Name);
            if (table != null)
            {
               changeSet.AddTable(table);
            }
         }
         // Add the effect of the LDs.
         string[] luDependencies = GetLuDependencies();
         if (luDependencies != null)
         {
            // Dependency names that metadata cannot map to a table are skipped rather than
            // reported.
            foreach (var lu in luDependencies)
            {
               IMetaTable table = Metadata.GetTableForEntityName(lu);
               if (table != null)
               {
                  changeSet.AddTable(table);
               }
            }
         }
         return changeSet;
      }

      /// <summary>
      /// The entity check uses Entity.Table directly, while the dependency tables are resolved by
      /// name just as in GetExpectedChangeSet.
      /// </summary>
      public bool AreResultsEffectedByChangeSet(DataChangeSet changeSet)
      {
         // Check if the command executed modified the entity.
         if (Entity != null && changeSet.HasChanges(Entity.Table))
            return true;

         // Check if the command executed modified any of the LD tables where LDs are used in the command.
         string[] luDependencies = GetLuDependencies();
         if (luDependencies != null)
         {
            foreach (var lu in luDependencies)
            {
               IMetaTable table = Metadata.GetTableForEntityName(lu);
               if (table != null)
               {
                  // The check returns true at the first changed table; it returns false only after
                  // every resolvable dependency is found unchanged.
                  if (changeSet.HasChanges(table))
                     return true;
               }
            }
         }

         return false;
      }

      public override string ToString()
      {
         return ProcedureName;
      }
   }
}
