/*
 * Sends a message payload to an entity URL and returns the reply as raw text. ResourceName is
 * built from ProjectionName and EntitySetName, plus a primary key with an optional array source
 * and action name. The request body is Contents passed through unchanged. A response is wrapped in
 * a new MessageInResource whose Contents holds the JSON text, and empty responses map to
 * ExecuteResult by success.
 */
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Exceptions;
using Weltador.Cloud.Client.Interfaces;
using WelriVio.AppData;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Messages;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WelriVio.Comm.TouchApps
{
   [DataContract]
   public class MessageInResource : AppResource, ICustomResourceSerializer
   {

      public override string ResourceName
      {
         get
         {
            return GetResourceUrl();
         }
      }

      public string ProjectionName { get; set; }
      public string EntitySetName { get; set; }
      public string ArraySource { get; set; }
      public long MessageId { get; set; }
      public string PrimaryKeyString { get; set; }
      public string ETagString { get; set; }
      public string ActionName { get; set; }

      public string Contents { get; set; }

      public object DeserializeJsonString(string jsonString)
      {
         // The reply is not parsed; callers read the raw JSON from Contents of the returned
         // instance.
         return new MessageInResource()
         {
            Contents = jsonString
         };
      }

      public string SerializeToJsonString()
      {
         return Contents;
      }

      public object EmptyResponseHandling(bool isSuccess)
      {
         if (!isSuccess)
            return ExecuteResult.False;
         return ExecuteResult.True;
      }

      private string GetResourceUrl()
      {
         // A null or empty entity set name stops URL building with InvalidOperationException.
         if (String.IsNullOrEmpty(EntitySetName))
            throw new InvalidOperationException("Cannot create URL without specifying entity set name");

         string resourceUrl = ProjectionName + ".svc\\" + EntitySetName;

         // ArraySource and ActionName are appended only when a primary key is present; without one
         // the URL ends at the entity set.
         if (!String.IsNullOrEmpty(PrimaryKeyString))
         {
            // Works on a copy of PrimaryKeyString, so reading ResourceName again gives the same key.
            string keyString = PrimaryKeyString.Replace("^", ",");
            // Example: "a^b^" becomes "a,b," and then "a,b", and the next step uppercases it to
            // "A,b".
            keyString = keyString.Remove(keyString.Length - 1);
            keyString = keyString.Substring(0, 1).ToUpper() + keyString.Substring(1);

            if (!String.IsNullOrEmpty(keyString))
               resourceUrl = resourceUrl + "(" + keyString + ")";
            if (!String.IsNullOrEmpty(ArraySource))
            {
               // The array source follows a backslash and the action a slash, for instance
               // "P.svc\S(A,b)\Lines/Act".
               resourceUrl = resourceUrl + "\\" + ArraySource;
            }
            if (!String.IsNullOrEmpty(ActionName))
               resourceUrl = resourceUrl + "/" + ActionName;
         }

         return resourceUrl;
      }
   }
}
