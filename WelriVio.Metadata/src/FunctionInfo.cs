/*
 * Describes one function of a projection, either at projection level or belonging to an entity, as
 * call info. The public Get methods build a full name and go through the metadata's
 * GetFunctionInfo, which in ClientMetadata caches the result of Create. Create finds the CPI
 * function and returns null when it is absent.
 */
using System;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Metadata
{
    public sealed class FunctionInfo : CallInfo
    {
        public CpiFunction Function { get; }

        /// <summary>
        /// Example: function "Calc" on entity "Order" gives "Function&lt;Order.Calc&gt;", and
        /// without an entity gives "Function&lt;Calc&gt;".
        /// </summary>
        public override string ProcedureName
            => Entity == null ? "Function<" + Name + ">" : "Function<" + Entity.Name + "." + Name + ">";

        /// <summary>
        /// A sync policy with no Type counts as Offline.
        /// </summary>
        public override ProcSyncPolicy SyncPolicy => Function.SyncPolicy.Type ?? ProcSyncPolicy.Offline;

        public static FunctionInfo Get(IMetadata metadata, string projectionName, string functionFullName)
        {
            if (metadata == null)
                throw new ArgumentNullException(nameof(metadata));

            return metadata.GetFunctionInfo(projectionName, functionFullName);
        }

        /// <summary>
        /// The row's table name is mapped to an entity name, so the function is looked up on that
        /// entity.
        /// </summary>
        public static FunctionInfo Get(IMetadata metadata, WelriVio.Data.RemoteRow row, string projectionName, string functionName)
        {
            if (row == null)
                throw new ArgumentNullException(nameof(row));

            var entityName = RemoteNaming.ToEntityName(row.TableName);
            return Get(metadata, projectionName, entityName, functionName);
        }

        public static FunctionInfo Get(IMetadata metadata, string projectionName, string entityName, string functionName)
        {
            // An empty entity name selects a projection-level function.
            var function = string.IsNullOrEmpty(entityName) ? functionName : (entityName + "." + functionName);
            return metadata.GetFunctionInfo(projectionName, function);
        }

        /// <summary>
        /// Returns null when the projection, entity or function cannot be found, so an unknown name
        /// gives null rather than an exception.
        /// </summary>
        internal static FunctionInfo Create(IMetadata metadata, string projectionName, string entityName, string functionName)
        {
            if (metadata == null)
                throw new ArgumentNullException(nameof(metadata));

            if (functionName == null)
                throw new ArgumentNullException(nameof(functionName));

            if (entityName == null)
            {
                CpiFunction function = null;
                // With no entity, the function is looked up among the projection's own functions.
                metadata.CpiMetaData.GetClientMetadata(projectionName)?.Projection?.Functions?.TryGetValue(functionName, out function);
                return function != null ? new FunctionInfo(metadata, null, function, functionName) : null;
            }
            else
            {
                var entity = EntityInfo.Get(metadata, projectionName, entityName);
                return entity?.CpiEntity?.Functions != null && entity.CpiEntity.Functions.TryGetValue(functionName, out CpiFunction function)
                    ? new FunctionInfo(metadata, entity, function, functionName)
                    : null;
            }
        }

        private FunctionInfo(IMetadata metadata, EntityInfo entity, CpiFunction function, string name)
            :base(metadata, entity, name)
        {
            Function = function;
        }

        protected override string[] GetLuDependencies()
        {
            return Function.LuDependencies;
        }
    }
}
