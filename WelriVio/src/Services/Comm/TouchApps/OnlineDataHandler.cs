/*
 * Runs server operations against the online cloud connection and turns their outcomes into results
 * and change notifications. Reads go through GetRecordsAsync, which lets failures other than
 * cancellation propagate. Writes, actions and functions build a resource describing the call and
 * hand it to the shared TouchAppsComms instance. That work runs inside Execute, which returns
 * Offline early, times the call and turns any thrown exception into a failed ExecuteResult. After
 * a successful write or action, the affected tables are gathered into a DataChangeSet and
 * published through the event aggregator, so data that has gone stale can be reloaded.
 */
using WelriVio.AppData;
using WelriVio.AppData.KeyMapping;
using WelriVio.AppData.Messages;
using WelriVio.AppData.Online;
using WelriVio.AppData.Execution;
using WelriVio.Data;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Weltador.Cloud.Client;
using Weltador.Cloud.Client.Exceptions;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using Newtonsoft.Json.Linq;

namespace WelriVio.Services.Comm.TouchApps
{
   public sealed class OnlineDataHandler : IOnlineDataHandler
   {
      readonly IPerfLogger _perfLogger;
      readonly IMetadata _metadata;
      readonly IClientKeysMapper _clientKeysMapper;
      readonly ILogger _logger;
      readonly IEventAggregator _eventAggregator;
      /// <summary>
      /// Taken from the connection once in the constructor, so every call on this handler uses that
      /// same comms object for user, device and transport.
      /// </summary>
      readonly TouchAppsCommsBase _comms;

      public OnlineDataHandler(IWeltadorConnection connection, IPerfLogger perfLogger, ILogger logger, IMetadata metadata,
         IClientKeysMapper clientKeysMapper, IEventAggregator eventAggregator)
      {
         _perfLogger = perfLogger;
         _metadata = metadata;
         _clientKeysMapper = clientKeysMapper;
         _logger = logger;
         _eventAggregator = eventAggregator;

         _comms = connection.TouchAppsComms;
      }

      public string UserName
      {
         get { return _comms.UserName; }
      }
      public int DeviceId
      {
         get { return _comms.DeviceId; }
      }
      public string AppName
      {
         get { return _comms.ClientInfo.AppName; }
      }
      public bool IsOnline
      {
         // Waits synchronously on the availability check each time it is read, so every operation
         // below pays that check before doing any work.
         get { return _comms.IsAvailable().Result; }
      }

      public async Task<EntityQueryResult> GetRecordsAsync(EntityQuery query, CancellationToken cancelToken)
      {
         // Returns EntityQueryResult.Offline when offline, without touching the server.
         if (!IsOnline)
            return EntityQueryResult.Offline;

         // Works on a clone so that filling in the default EntitySetName does not change the
         // caller's query object.
         query = query.Clone();
         query.DataSource.EntitySetName = query.DataSource.EntitySetName ?? query.EntitySetName;

         // For example, projection "Sales" and entity set "Orders" give the timing label
         // "GetRecords<Sales.Orders>"; the entity name is used only when no set name is available.
         string name = "GetRecords<" + query.DataSource.ProjectionName + "." + (query.DataSource.EntitySetName ?? query.DataSource.EntityName) + ">";
         using (PerfLogger.Track(_perfLogger, "OnlineDataHandler", name))
         {
            var resource = new EntityResource
            {
               Query = query,
               DeviceId = _comms.DeviceId,
               ClientKeysMapper = _clientKeysMapper
            };
            try
            {
               return (EntityQueryResult) await _comms.DownloadCustomResourceAsync(resource, 0, 0, cancelToken);
            }
            catch (CloudException x) when (x.InnerException is OperationCanceledException)
            {
               throw x.InnerException;
            }
         }
      }

      public async Task<ExecuteResult> EntityPrepareAsync(string projectionName, string entityName, CancellationToken cancelToken, string entitySetName = "")
      {
         return await Execute("EntityPrepare<" + projectionName + "." + entityName + ">", async () =>
         {
            var resource = new EntityUpdateResource
            {
               DeviceId = _comms.DeviceId,
               Projection = projectionName,
               EntityName = entityName,
               EntitySetName = entitySetName,
               MetaTable = _metadata.GetTableForEntityName(entityName),
               ClientKeysMapper = _clientKeysMapper,
               CrudOperation = CrudOperation.Prepare
            };
            // The two zeros are passed straight through to the download call.
            return (ExecuteResult) await _comms.DownloadCustomResourceAsync(resource, 0, 0, cancelToken);
         });
      }

      public async Task<ExecuteResult> EntityInsertAsync(string projectionName, RemoteRow row, CancellationToken cancelToken)
      {
         string entityName = RemoteNaming.ToEntityName(row.TableName);
         return await Execute("EntityInsert<" + projectionName + "." + entityName + ">", async () =>
         {
            var metaTable = _metadata.MetaModel.GetTable(row.TableName);

            var resource = new EntityUpdateResource
            {
               DeviceId = _comms.DeviceId,
               Projection = projectionName,
               EntityName = entityName,
               EntitySetName = row.EntitySetName,
               MetaTable = metaTable,
               ClientKeysMapper = _clientKeysMapper,
               CrudOperation = CrudOperation.Insert,
               Data = MessageUtils.RowToJObject(metaTable, row, false)
            };
            var result = (ExecuteResult) await _comms.PostCustomResourceAsync(resource, cancelToken: cancelToken);

            // Tables are announced as changed only when the server call did not fail.
            if (!result.Failed)
               FireDataChangeEventForEntity(_metadata.FindEntity(projectionName, entityName));

            return result;
         });
      }

      public async Task<ExecuteResult> EntityUpdateAsync(string projectionName, RemoteRow row, IEnumerable<string> changedMembers, CancellationToken cancelToken)
      {
         string entityName = RemoteNaming.ToEntityName(row.TableName);
         return await Execute("EntityUpdate<" + projectionName + "." + entityName + ">", async () =>
         {
            var metaTable = _metadata.MetaModel.GetTable(row.TableName);

            var resource = new EntityUpdateResource
            {
               DeviceId = _comms.DeviceId,
               Projection = projectionName,
               EntityName = entityName,
               EntitySetName = row.EntitySetName,
               PrimaryKeyString = row.PrimaryKeyString,
               MetaTable = metaTable,
               ClientKeysMapper = _clientKeysMapper,
               ExistingRow = row,
               CrudOperation = CrudOperation.Update,
               Data = MessageUtils.RowToJObject(metaTable, row, true, x => changedMembers.Contains(x.PropertyName))
            };
            // The row's ETag is sent with the patch, as it is with deletes and bound actions.
            var result = (ExecuteResult) await _comms.PatchCustomResourceAsync(resource, cancelToken: cancelToken, etag: row.ETag);

            if (!result.Failed)
               FireDataChangeEventForEntity(_metadata.FindEntity(projectionName, entityName));

            return result;
         });
      }

      public async Task<ExecuteResult> EntityDeleteAsync(string projectionName, RemoteRow row, CancellationToken cancelToken)
      {
         string entityName = RemoteNaming.ToEntityName(row.TableName);
         return await Execute("EntityDelete<" + projectionName + "." + entityName + ">", async () =>
         {
            var metaTable = _metadata.MetaModel.GetTable(row.TableName);

            var resource = new EntityUpdateResource
            {
               DeviceId = _comms.DeviceId,
               Projection = projectionName,
               EntitySetName = row.EntitySetName,
               PrimaryKeyString = row.PrimaryKeyString,
               EntityName = entityName,
               MetaTable = metaTable,
               ClientKeysMapper = _clientKeysMapper,
               CrudOperation = CrudOperation.Delete,
               Data = MessageUtils.RowToJObject(metaTable, row, false, x => x.ServerPrimaryKey)
            };
            // The result is not inspected. If this call throws, Execute catches the exception and
            // returns it as a failed result, so the change event below fires only after a delete
            // that did not throw.
            await _comms.DeleteCustomResourceAsync(resource, etag: row.ETag).ConfigureAwait(false);

            FireDataChangeEventForEntity(_metadata.FindEntity(projectionName, entityName));

            // No server result is kept, so a successful delete reports an ExecuteResult built with
            // a null argument.
            return new ExecuteResult(null);
         });
      }

      public async Task<ExecuteResult> CallActionAsync(string projectionName, string name, IReadOnlyDictionary<string, object> parameters, CancellationToken cancelToken)
      {
         return await Execute("Action<" + projectionName + "." + name + ">", async () =>
         {
            var resource = new ActionResource
            {
               DeviceId = _comms.DeviceId,
               Projection = projectionName,
               MethodName = name,
               MethodType = MethodType.Action,
               Metadata = _metadata,
               ClientKeysMapper = _clientKeysMapper,
               Data = MessageUtils.ParametersToJObject(parameters),
               ReturnType = _metadata.FindAction(projectionName, name)?.ReturnType
            };

            ExecuteResult result;
            // Does the call contain binary parameters?
            CpiAction action = _metadata.FindAction(projectionName, name);
            // The comparison with true covers a missing action or a missing parameter list: both
            // give null, and the non-streaming post is used. If any parameter is Streamable or
            // LargeBinary, the call is streamed instead.
            if (action?.Parameters?.Any(x=>x.DataType == CpiDataType.Streamable || x.DataType == CpiDataType.LargeBinary)==true)
            {
               result = await _comms.StreamLobActionCustomResourceAsync(resource, cancelToken: cancelToken);
            }
            else
            {
               result = (ExecuteResult) await _comms.PostCustomResourceAsync(resource, cancelToken: cancelToken);
            }

            if (!result.Failed)
               FireDataChangeEventForCall(ActionInfo.Get(_metadata, projectionName, name));

            return result;
         });
      }
      
      public async Task<ExecuteResult> CallBoundActionAsync(string projectionName, RemoteRow row,
         string name, IReadOnlyDictionary<string, object> parameters, CancellationToken cancelToken)
      {
         string entityName = RemoteNaming.ToEntityName(row.TableName);
         // Bound calls are named by joining entity and method, so entity "Order" and action
         // "Release" give the method name "Order_Release".
         return await Execute("Action<" + projectionName + "." + entityName + "_" + name + ">", async () =>
         {
            var metaTable = _metadata.MetaModel.GetTable(row.TableName);

            var resource = new ActionResource
            {
               DeviceId = _comms.DeviceId,
               Projection = projectionName,
               MethodType = MethodType.BoundAction,
               EntitySetName = row.EntitySetName,
               PrimaryKeyString = row.PrimaryKeyString,
               MethodName = entityName + "_" + name,
               Metadata = _metadata,
               ClientKeysMapper = _clientKeysMapper,
               ReturnType = _metadata.FindBoundAction(projectionName, entityName, name)?.ReturnType
            };

            // Parameters are added to a fresh JObject instead of going through
            // ParametersToJObject.
            var data = new JObject();
            MessageUtils.AddParametersToJObject(parameters, data);
            resource.Data = data;

            var result = (ExecuteResult) await _comms.PostCustomResourceAsync(resource, cancelToken: cancelToken, etag: row.ETag);
            if (!result.Failed)
               FireDataChangeEventForCall(ActionInfo.Get(_metadata, projectionName, entityName, name));

            return result;
         });
      }

      public async Task<ExecuteResult> CallFunctionAsync(string projectionName, string name, IReadOnlyDictionary<string, object> parameters, CancellationToken cancelToken)
      {
         return await Execute("Function<" + projectionName + "." + name + ">", async () =>
         {
            var resource = new FunctionResource
            {
               DeviceId = _comms.DeviceId,
               Projection = projectionName,
               MethodName = name,
               MethodType = MethodType.Function,
               Metadata = _metadata,
               ClientKeysMapper = _clientKeysMapper,
               Data = MessageUtils.ParametersToJObject(parameters, true),
               ReturnType = _metadata.FindFunction(projectionName, name)?.ReturnType
            };
            // Functions are sent through the download path and publish no change event, because
            // they are not treated as changing data.
            return (ExecuteResult) await _comms.DownloadCustomResourceAsync(resource, 0, 0, cancelToken);
         });
      }

      public async Task<ExecuteResult> CallBoundFunctionAsync(string projectionName, RemoteRow row,
         string name, IReadOnlyDictionary<string, object> parameters, CancellationToken cancelToken)
      {
         string entityName = RemoteNaming.ToEntityName(row.TableName);
         return await Execute("Function<" + projectionName + "." + entityName + "_" + name + ">", async () =>
         {
            var metaTable = _metadata.MetaModel.GetTable(row.TableName);

            var resource = new FunctionResource
            {
               DeviceId = _comms.DeviceId,
               MethodType = MethodType.BoundFunction,
               EntitySetName = row.EntitySetName,
               PrimaryKeyString = row.PrimaryKeyString,
               Projection = projectionName,
               MethodName = entityName + "_" + name,
               Metadata = _metadata,
               ClientKeysMapper = _clientKeysMapper,
               ReturnType = _metadata.FindBoundFunction(projectionName, entityName, name)?.ReturnType
            };

            var data = new JObject();
            // The extra true argument matches the one used for unbound functions in
            // ParametersToJObject.
            MessageUtils.AddParametersToJObject(parameters, data, true);
            resource.Data = data;

            return (ExecuteResult) await _comms.DownloadCustomResourceAsync(resource, 0, 0, cancelToken);
         });
      }

      private async Task<ExecuteResult> Execute(string name, Func<Task<ExecuteResult>> execute)
      {
         // Returns ExecuteResult.Offline without running the delegate or starting a timing scope.
         if (!IsOnline)
            return ExecuteResult.Offline;

         using (PerfLogger.Track(_perfLogger, "OnlineDataHandler", name))
            try
            {
               return await execute();
            }
            catch (CloudException x) when (x.InnerException is OperationCanceledException)
            {
               return new ExecuteResult(x.InnerException);
            }
            catch (Exception x)
            {
               return new ExecuteResult(x);
            }
      }

      private void FireDataChangeEventForEntity(CpiEntity entity)
      {
         // A null entity, when FindEntity does not know the projection and entity, publishes
         // nothing.
         if (entity != null)
         {
            var changeSet = new DataChangeSet();
            var rootTable = _metadata.GetTableForEntityName(entity.Name);
            if (rootTable != null)
               changeSet.AddTable(rootTable);

            // Tables for the entity's LU dependencies are added next to its own table. Names with
            // no mapped table are skipped.
            if (entity.LuDependencies != null)
               // Also fire for joins (LU dependecies)
               foreach (string dependency in entity.LuDependencies)
               {
                  var table = _metadata.GetTableForEntityName(dependency);
                  if (table != null)
                     changeSet.AddTable(table);
               }

            FireDataChangeEvent(changeSet);
         }
      }

      private void FireDataChangeEventForCall(CallInfo callInfo)
      {
         if (callInfo != null)
         {
            var changeSet = callInfo.GetExpectedChangeSet();
            FireDataChangeEvent(changeSet);
         }
      }

      private void FireDataChangeEvent(DataChangeSet changeSet)
      {
         // An empty change set is never published, for example when no name resolved to a table.
         if (!changeSet.IsEmpty)
         {
            try
            {
               var e = new DataChangedEventArgs(changeSet, "Online");
               _eventAggregator.GetEvent<DataChangedEvent>().Publish(e);
            }
            catch (Exception x)
            {
               _logger.HandleException(ExceptionType.Major, x);
            }
         }
      }
   }
}
