/*
 * Describes one call to a projection method and turns it into a request and back. The URL is
 * rebuilt from the properties on every read of ResourceName. Function arguments go into the URL,
 * while action arguments go into the JSON body. Replies are parsed against ReturnType using
 * Metadata and ClientKeysMapper, so all three must be set before a reply arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Interfaces;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Messages;
using WelriVio.Database;
using WelriVio.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelriVio.Metadata;
using WelriVio.AppData.KeyMapping;
using WelriVio.AppData;
using WelriVio.Services.Transactions;
using WelriVio.Data;
using Weltador.Cloud.Client.Utils;
using WelriVio.Services.Attachments;
using Weltador.Cloud.Client.Types;
using Weltador.Cloud.Client.Exceptions;
using WelriVio.Metadata.Cpi;
using WelriVio.Comm.TouchApps;

namespace WelriVio.Services.Comm.TouchApps
{
    /// <summary>
    /// Subclasses supply only ResourceSection; every other member is shared here.
    /// </summary>
    internal abstract class CallMethodResource : AppResource, ICustomResourceSerializer
    {
        public override string ResourceName => GetResourceUrl();

        public int DeviceId { get; set; }

        public MethodType MethodType { get; set; }

        public string Projection { get; set; }

        public string PrimaryKeyString { get; set; }

        public string EntitySetName { get; set; }

        public string MethodName { get; set; }

        public JObject Data { get; set; }

        public CpiTypeInfo ReturnType { get; set; }

        public IMetadata Metadata { get; set; }

        public IClientKeysMapper ClientKeysMapper { get; set; }

        protected abstract string ResourceSection { get; }

        /// <summary>
        /// Functions send an empty body because GetResourceUrl already places their arguments from
        /// Data in the URL.
        /// </summary>
        public string SerializeToJsonString()
        {
            if (MethodType == MethodType.Function)
                return string.Empty;

            return MessageUtils.JObjectToString(Data);
        }

        public object DeserializeJsonString(string jsonString)
        {
            var obj = JObject.Parse(jsonString);
            if (obj != null)
            {
                // A reply with a "value" array is parsed as a collection of ReturnType.
                if (obj.GetValue("value") is JArray jArray)
                {
                    var value = MessageUtils.ParseToken(Metadata, ClientKeysMapper, ReturnType, jArray);
                    return new ExecuteResult(value);
                }

                object singleValue;
                try
                {
                    // If the whole object cannot be parsed as ReturnType, the raw "value" token is
                    // returned instead, which is null when there is no such member.
                    singleValue = MessageUtils.ParseToken(Metadata, ClientKeysMapper, ReturnType, obj);
                }
                catch(Exception)
                {
                    singleValue = obj.GetValue("value");
                }
                return new ExecuteResult(singleValue);
            }

            return ExecuteResult.None;
        }

        public object EmptyResponseHandling(bool isSuccess)
        {
            if (isSuccess)
                return ExecuteResult.True;
            return ExecuteResult.False;
        }

        /// <summary>
        /// Produces a URL such as Proj.svc\Set(Key=1)/WeltadorApp.Proj.Do for a bound action, or
        /// Proj.svc/Fn(a='x') for a function.
        /// </summary>
        private string GetResourceUrl()
        {
            if (MethodType == MethodType.BoundAction || MethodType == MethodType.BoundFunction || MethodType == MethodType.Function)
            {
                string resourceUrl = $"{Projection}.svc";

                // The entity set is joined to the service with a backslash.
                if (!string.IsNullOrEmpty(EntitySetName))
                    resourceUrl += "\\" + EntitySetName;

                // This works on a copy of PrimaryKeyString, so reading ResourceName again gives
                // the same key each time.
                if (!string.IsNullOrEmpty(PrimaryKeyString))
                {
                    string keyString = PrimaryKeyString;
                    keyString = keyString.Replace('^', ',');
                    // Drops the last character, so the key is expected to end with a trailing
                    // separator: "ORDER_NO='A1'^LINE_NO=2^" becomes "ORDER_NO='A1',LINE_NO=2"
                    // here, then loses its quotes on the next line.
                    keyString = keyString.Remove(keyString.Length - 1);
                    keyString = keyString.Replace("'", string.Empty);
                    keyString = keyString.UnderscoreToCamelCase();
                    keyString = RemoteNaming.ToServerColumnName(keyString);
                    if (!string.IsNullOrEmpty(keyString))
                        resourceUrl += $"({keyString})";
                }

                if (!string.IsNullOrEmpty(MethodName))
                {
                    if (MethodType == MethodType.Function)
                    {
                        resourceUrl += $"/{MethodName}";
                    }
                    else
                    {
                        // Bound methods get the name qualified with WeltadorApp and the
                        // projection; an unbound function keeps the bare name.
                        resourceUrl += "/" + $"WeltadorApp.{Projection}.{MethodName}";
                    }
                }

                if (MethodType == MethodType.BoundFunction
                    || MethodType == MethodType.Function)
                    resourceUrl += $"({GetData()})";

                return resourceUrl;
            }

            // Any other method type, such as an unbound action, is addressed directly under the
            // service with a backslash.
            return $"{Projection}.svc\\{MethodName}";
        }

        /// <summary>
        /// Builds the argument list from Data. Integer parameters known to the metadata stay bare
        /// and become null when missing; everything else is single-quoted with quotes doubled. For
        /// example, {name:"O'Neil", qty:"3"} with qty an Integer gives name='O''Neil',qty=3. A null
        /// non-integer value becomes ''.
        /// </summary>
        private string GetData()
        {
            string retVal = string.Empty;
            var values = Data.ToObject<Dictionary<string, string>>();
            // When the function is not found, param is null for every item, so all values are
            // quoted.
            var func = Metadata.FindFunction(Projection, MethodName);

            int i = 0;
            foreach (var item in values)
            {
                var param = func?.Parameters.Where(x => x.Name == item.Key).FirstOrDefault();
                string val = item.Value;
                if (param == null || param.DataType != CpiDataType.Integer)
                {
                    val = $"'{item.Value?.Replace("'", "''")}'";
                }

                if (param?.DataType == CpiDataType.Integer)
                {
                    if (val == null)
                        val = "null";
                }

                retVal += $"{item.Key}={val}";
                // Adds a comma between pairs but not after the last one.
                if (i != values.Count - 1)
                    retVal += ",";
                i++;
            }
            return retVal;
        }
    }
}
