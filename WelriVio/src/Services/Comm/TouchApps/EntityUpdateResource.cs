/*
 * Describes a write to one entity or entity set: Data is sent as the JSON body, and the reply
 * becomes an ExecuteResult according to CrudOperation. Delete replies aren't parsed and give
 * ExecuteResult.None. Update clones ExistingRow and applies the reply to the clone, so MetaTable
 * and ExistingRow must be set, and columns missing from the reply keep their old values. Prepare
 * accepts either a collection reply, taking its first Value element, or a single object; any other
 * operation reads the reply object straight into a row.
 */
using System;
using System.IO;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Interfaces;
using WelriVio.AppData;
using WelriVio.AppData.Execution;
using WelriVio.AppData.KeyMapping;
using WelriVio.AppData.Messages;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Utility;
using WelriVio.Services.Comm.TouchApps;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Services.Comm.TouchApps
{
    internal class EntityUpdateResource : AppResource, ICustomResourceSerializer
    {
        public override string ResourceName
        {
            get { return GetResourceUrl(); }
        }

        protected override string ResourceSection
        {
            get { return "entity"; }
        }

        public int DeviceId { get; set; }

        public string Projection { get; set; }
        public string EntityName { get; set; }
        public string EntitySetName { get; set; }
        public string PrimaryKeyString { get; set; }

        public JObject Data { get; set; }
        public RemoteRow ExistingRow { get; set; }
        public CrudOperation CrudOperation { get; set; }

        public IMetaTable MetaTable { get; set; }
        public IClientKeysMapper ClientKeysMapper { get; set; }

        public string SerializeToJsonString()
        {
            // With no Data the body is an empty string.
            if (this.Data == null)
                return string.Empty;

            return MessageUtils.JObjectToString(this.Data);
        }

        public object EmptyResponseHandling(bool isSuccess)
        {
            if (!isSuccess)
                return ExecuteResult.False;

            return ExecuteResult.True;
        }

        public object DeserializeJsonString(string jsonString)
        {
            if (this.CrudOperation == CrudOperation.Delete)
                return ExecuteResult.None;

            var jObject = JObject.Parse(jsonString);
            if (jObject != null)
            {
                if (this.CrudOperation == CrudOperation.Update)
                {
                    // Applying the reply to a clone leaves ExistingRow itself unchanged.
                    RemoteRow row = (RemoteRow) MetaTable.CloneRow(ExistingRow);
                    MessageUtils.ApplyJObjectToRow(MetaTable, ClientKeysMapper, jObject, row);
                    return new ExecuteResult(row);
                }
                else if (this.CrudOperation == CrudOperation.Prepare)
                {
                    EntityResource.EntityData results;
                    using (var reader = new StringReader(jsonString))
                    {
                        using (var jsonReader = new JsonTextReader(reader))
                        {
                            var serializer = new JsonSerializer();
                            results = serializer.Deserialize<EntityResource.EntityData>(jsonReader);
                        }
                    }

                    RemoteRow row;
                    // If the reply has no Value array, or an empty one, the whole reply object is
                    // read as the row.
                    if (results.Result != null && results.Result.Count > 0)
                    {
                        row = (RemoteRow)MessageUtils.JObjectToRow(MetaTable, ClientKeysMapper, results.Result[0].ToObject<JObject>());
                    }
                    else
                    {
                        row = (RemoteRow)MessageUtils.JObjectToRow(MetaTable, ClientKeysMapper, jObject);
                    }
                    return new ExecuteResult(row);
                }
                return new ExecuteResult(MessageUtils.JObjectToRow(MetaTable, ClientKeysMapper, jObject));
            }
            return ExecuteResult.None;
        }

        /// <summary>
        /// Works on a copy of PrimaryKeyString, so reading ResourceName again gives the same key
        /// each time.
        /// </summary>
        private string GetResourceUrl()
        {
            // Example: projection P, set Orders and key "order_no=1^" give "P.svc\Orders(Key)",
            // where Key is "order_no=1" after UnderscoreToCamelCase and upper-casing its first
            // character. With no set name the URL is just "P.svc", and with no key string it gets
            // no parentheses.
            string url = Projection + ".svc";
            if (!string.IsNullOrEmpty(EntitySetName))
                url = url + "\\" + EntitySetName;

            //Add primary keys.
            if (!string.IsNullOrEmpty(PrimaryKeyString))
            {
                string keyString = PrimaryKeyString.Replace("^", ",");
                keyString = keyString.Remove(keyString.Length - 1);

                keyString = keyString.UnderscoreToCamelCase();
                keyString = Char.ToUpper(keyString[0]) + keyString.Substring(1);

                //If no key, perform update on entity or function
                if (!string.IsNullOrEmpty(keyString))
                {
                    url = url + "(" + keyString + ")";
                }
            }
            return url;
        }
    }
}
