/*
 * Builds an entity-set request from an EntityQuery. ResourceName is composed from the query's data
 * source projection and entity set; array data sources are addressed through their formatted
 * parent key and array property. The same query yields the query string and, with
 * ClientKeysMapper, drives deserialization through ResourceUtils, so Query must be set before
 * ResourceName, GetQueryString or DeserializeJsonString is used. Empty responses map to
 * ExecuteResult.True or False by success.
 */
using Weltador.Cloud.Client.Interfaces;
using WelriVio.AppData.KeyMapping;
using WelriVio.Metadata.Cpi;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Exceptions;
using WelriVio.AppData;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Messages;
using WelriVio.Metadata;
using WelriVio.Services;
using WelriVio.Utility;
using Message = WelriVio.AppData.Message;

namespace WelriVio.Comm.TouchApps
{
   internal class EntityResource: AppResource, ICustomResourceSerializer, IQueryStringProvider
   {

      public override string ResourceName
      {
         get
         {
            return GetResourceUrl();
         }
         
      }

      public EntityQuery Query { get; set; }
      public int DeviceId { get; set; }
      public IClientKeysMapper ClientKeysMapper { get; set; }
      public string EntitySetName
      {
         get
         {
            return Query.DataSource.EntitySetName;
         }
      }
      public string ProjectionName
      {
         get
         {
            return Query.DataSource.ProjectionName;
         }

      }

      protected override string ResourceSection
      {
         get
         {
            return "entity";
         }
      }

      /// <summary>
      /// The request body is always empty; all selection is carried by the URL and the query
      /// string.
      /// </summary>
      public string SerializeToJsonString()
      {
         return string.Empty;
      }

      public object DeserializeJsonString(string jsonString)
      {
         return ResourceUtils.DeserializeJsonString(Query, ClientKeysMapper, jsonString);
      }

      public object EmptyResponseHandling(bool isSuccess)
      {
         if (!isSuccess)
            return ExecuteResult.False;
         return ExecuteResult.True;
      }

      public class EntityData
      {
         [JsonProperty(PropertyName = "@odata.context")]
         public string Context { get; set; }

         [JsonProperty(PropertyName = "Value")]
         public JArray Result { get; set; }
      }

      public string GetQueryString()
      {
         return ResourceUtils.GetQueryString(Query);
      }

      private string GetResourceUrl()
      {
         // The C# literal "\\" is one backslash, so projection "P" and set "S" give "P.svc\S".
         string resourceUrl = ProjectionName + ".svc\\" + EntitySetName;

         ArrayDataSource arrayDataSource = Query.DataSource as ArrayDataSource;

         if (arrayDataSource != null)
         {
            // The key is reshaped in three steps: "^" becomes ",", the last character is dropped,
            // and the first character is uppercased; for instance "a^" becomes "a,", then "a",
            // then "A". An empty formatted key makes Remove throw.
            string parentKey = arrayDataSource.ParentKey.ToFormattedKeyRef(ProjectionName, false);
            parentKey = parentKey.Replace("^", ",");

            parentKey = parentKey.Remove(parentKey.Length - 1);
            parentKey = parentKey.Substring(0, 1).ToUpper() + parentKey.Substring(1);

            // Example: parent key "A" and array property "Lines" extend "P.svc\S" to
            // "P.svc\S(A)/Lines".
            resourceUrl = resourceUrl + "(" + parentKey + ")/" + arrayDataSource.ArrayPropertyName;
         }

         return resourceUrl;
      }
   }
}
