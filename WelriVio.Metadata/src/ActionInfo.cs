/*
 * Describes one projection action, either defined on the projection itself or on an entity, as a
 * CallInfo. The public Get overloads build the full action name and hand it to
 * metadata.GetActionInfo. Create builds an instance by reading the projection's action table or
 * the entity's CpiEntity actions, and returns null when the action is not found. The wrapped
 * CpiAction supplies the sync policy and LU dependencies that CallInfo uses when working out data
 * changes.
 */
using System;
using System.Linq;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;

namespace WelriVio.Metadata
{
   public sealed class ActionInfo : CallInfo
   {
      /// <summary>
      /// Gets the 'action' node from the metadata document.
      /// </summary>
      public CpiAction Action { get; }

      public override string ProcedureName
      {
         get
         {
            if (Entity == null)
            {
               // A projection action named "Approve" gives "Action<Approve>", while the same
               // action on entity "Order" gives "Action<Order.Approve>".
               return "Action<" + Name + ">";
            }
            return "Action<" + Entity.Name + "." + Name + ">";
         }
      }

      public override ProcSyncPolicy SyncPolicy
      {
         get
         {
            // If the action has no sync policy node, or its Type is null, the policy falls back to
            // Offline.
            return Action.SyncPolicy?.Type ?? ProcSyncPolicy.Offline;
         }
      }

      public static ActionInfo Get(IMetadata metadata, string projectionName, string actionFullName)
      {
         if (metadata == null)
         {
            throw new ArgumentNullException(nameof(metadata));
         }
         return metadata.GetActionInfo(projectionName, actionFullName);
      }

      public static ActionInfo Get(IMetadata metadata, RemoteRow row, string projectionName, string actionName)
      {
         if (row == null)
            throw new ArgumentNullException(nameof(row));
         // The row's local table name gives the entity, so the action is looked up on that entity.
         string entityName = RemoteNaming.ToEntityName(row.TableName);
         return Get(metadata, projectionName, entityName, actionName);
      }

      public static ActionInfo Get(IMetadata metadata, string projectionName, string entityName, string actionName)
      {
         // A null or empty entity name selects a projection action, so "Order" and "Approve" give
         // "Order.Approve" while "" and "Approve" give "Approve".
         string fullName = String.IsNullOrEmpty(entityName) ? actionName : entityName + "." + actionName;
         return metadata.GetActionInfo(projectionName, fullName);
      }

      internal static ActionInfo Create(IMetadata metadata, string projectionName, string entityName, string actionName)
      {
         if (metadata == null)
         {
            throw new ArgumentNullException(nameof(metadata));
         }
         if (actionName == null)
         {
            throw new ArgumentNullException(nameof(actionName));
         }

         // Only a null entity name takes this branch; an empty string is looked up as an entity.
         if (entityName == null)
         {
            // a projection action
            CpiAction action = null;
            // A missing client metadata, projection or action table at any level leaves action
            // null, so the method ends at the final return null.
            metadata.CpiMetaData.GetClientMetadata(projectionName)?.Projection?.Actions?.TryGetValue(actionName, out action);
            if (action != null)
            {
               return new ActionInfo(metadata, null, action, actionName);
            }
         }
         else
         {
            // an entity action
            var entity = EntityInfo.Get(metadata, projectionName, entityName);
            if (entity?.CpiEntity?.Actions != null)
            {
               if (entity.CpiEntity.Actions.TryGetValue(actionName, out var action))
               {
                  return new ActionInfo(metadata, entity, action, actionName);
               }
            }
         }
         // Null means no matching action was found, including when the entity itself could not be
         // resolved.
         return null;
      }

      private ActionInfo(IMetadata metadata, EntityInfo entity, CpiAction action, string name) : base(metadata, entity, name)
      {
         Action = action;
      }

      protected override string[] GetLuDependencies()
      {
         // This can be null, and CallInfo checks for that before iterating.
         return Action.LuDependencies;
      }
   }
}
