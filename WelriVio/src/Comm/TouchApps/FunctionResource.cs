/*
 * Adds an optional EntityQuery to a function call. When the query is set, it supplies the query
 * string and drives entity-style deserialization through ResourceUtils. When it is null, no query
 * string is produced and deserialization falls back to the base call-method handling.
 */
using Weltador.Cloud.Client.Interfaces;
using WelriVio.AppData;

namespace WelriVio.Comm.TouchApps
{
    class FunctionResource : CallMethodResource, IQueryStringProvider
   {
      public EntityQuery Query { get; set; } 

      protected override string ResourceSection
      {
         get
         {
            return "function";
         }
      }

      public string GetQueryString()
      {
         if (Query == null)
            return null;

         return ResourceUtils.GetQueryString(Query);
      }

      public override object DeserializeJsonString(string jsonString)
      {
         if (Query != null)
            return ResourceUtils.DeserializeJsonString(Query, ClientKeysMapper, jsonString);
         return base.DeserializeJsonString(jsonString);
      }
   }
}
