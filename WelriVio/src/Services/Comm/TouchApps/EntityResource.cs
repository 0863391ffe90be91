/*
 * Describes a read of entity rows. The URL path comes from the query's data source and the query
 * options from EntityQueryString, and the JSON reply is parsed back into an EntityQueryResult.
 * Query must be set before ResourceName, GetQueryString or DeserializeJsonString is used, since
 * each reads its data source. Each element of the reply's Value array becomes a RemoteRow for the
 * core table, plus child rows for those entity references whose objects are embedded in the
 * element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Interfaces;
using WelriVio.AppData;
using WelriVio.AppData.Execution;
using WelriVio.AppData.KeyMapping;
using WelriVio.AppData.Messages;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace WelriVio.Services.Comm.TouchApps
{
    internal class EntityResource : AppResource, ICustomResourceSerializer, IQueryStringProvider
    {
        public override string ResourceName
        {
            get { return GetResourceUrl(); }
        }

        public EntityQuery Query { get; set; }

        public int DeviceId { get; set; }

        public IClientKeysMapper ClientKeysMapper { get; set; }

        public string EntitySetName { get { return Query.DataSource.EntitySetName; } }
        public string ProjectionName { get { return Query.DataSource.ProjectionName; } }

        protected override string ResourceSection
        {
            get { return "entity"; }
        }
        /// <summary>
        /// Contributes no JSON body; the request is described by ResourceName and GetQueryString.
        /// </summary>
        public string SerializeToJsonString()
        {
            return String.Empty;
        }

        public object DeserializeJsonString(string jsonString)
        {
            EntityData dto;
            using (var reader = new StringReader(jsonString))
            {
                using (var jsonReader = new JsonTextReader(reader))
                {
                    var serializer = new JsonSerializer();
                    dto = serializer.Deserialize<EntityData>(jsonReader);
                }
            }

            List<EntityRecord> rows = new List<EntityRecord>();
            // A reply without a Value array yields an empty row list, while MoreDataExists is
            // still passed through.
            if (dto.Result != null)
            {
                List<Tuple<string, IMetaTable>> refs = GetReferences();

                foreach (var jRow in dto.Result)
                {
                    // Each element is cast to JObject, so a non-object element throws
                    // InvalidCastException.
                    EntityRecord record = ReadRecord((JObject)jRow, refs);
                    if (record != null)
                        rows.Add(record);
                }
            }

            return new EntityQueryResult(Query, rows, dto.MoreDataExists);
        }

        public object EmptyResponseHandling(bool isSuccess)
        {
            if (!isSuccess)
                return ExecuteResult.False;

            return ExecuteResult.True;
        }

        /// <summary>
        /// Pairs each reference name with its target table and skips references whose target has no
        /// table. Returns null when the entity has no references.
        /// </summary>
        private List<Tuple<string, IMetaTable>> GetReferences()
        {
            var references = Query.DataSource.Metadata.FindReferences(Query.DataSource.ProjectionName, Query.DataSource.EntityName);
            if (references == null || references.Count == 0)
                return null;

            List<Tuple<string, IMetaTable>> refs = new List<Tuple<string, IMetaTable>>();
            foreach (var kvp in references)
            {
                IMetaTable r = Query.DataSource.Metadata.GetTableForEntityName(kvp.Value.Target);
                if (r != null)
                    refs.Add(new Tuple<string, IMetaTable>(kvp.Key, r));
            }
            return refs;
        }

        private EntityRecord ReadRecord(JObject jRow, List<Tuple<string, IMetaTable>> refs)
        {
            IMetaTable coreTable = Query.DataSource.Table;

            RemoteRow row = (RemoteRow)MessageUtils.JObjectToRow(coreTable, ClientKeysMapper, jRow);

            Dictionary<string, RemoteRow> childRows = null;
            if (refs != null)
            {
                foreach (var kvp in refs)
                {
                    string name = RemoteNaming.ToServerEntityReferenceName(kvp.Item1);
                    var jToken = jRow[name];
                    if (jToken != null)
                    {
                        // An explicit JSON null records the reference with a null row. A reference
                        // absent from the JSON gets no entry at all.
                        if (jToken.Type == JTokenType.Null)
                        {
                            if (childRows == null)
                                childRows = new Dictionary<string, RemoteRow>();

                            childRows[kvp.Item1] = null;
                            continue;
                        }
                        JObject jChild = jRow[name] as JObject;
                        if (jChild != null)
                        {
                            RemoteRow childRow = (RemoteRow)MessageUtils.JObjectToRow(kvp.Item2, ClientKeysMapper, jChild);
                            if (childRow != null)
                            {
                                if (childRows == null)
                                    childRows = new Dictionary<string, RemoteRow>();

                                childRows[kvp.Item1] = childRow;
                            }
                        }
                    }
                }
            }

            return new EntityRecord(row, childRows);
        }

        public string GetQueryString()
        {
            var args = new Dictionary<string, string>();
            EntityQueryString.Build(Query, args);
            return Weltador.Cloud.Client.Utils.Formatter.ToQueryString(args);
        }

        /// <summary>
        /// Example: for an array source whose key ref is "a=1^b=2^", the key becomes "A=1,b=2" and
        /// the URL "P.svc\Set(A=1,b=2)/Lines". The formatted key needs at least two characters,
        /// since one is removed and the first is then read.
        /// </summary>
        private string GetResourceUrl()
        {
            //Reading from a associated list of entities
            var ds = Query.DataSource as ArrayDataSource;
            string url = ProjectionName + ".svc\\" + EntitySetName;
            if (ds != null)
            {
                string key = ds.ParentKey.ToFormattedKeyRef(ProjectionName, false);
                key = key.Replace("^", ",");
                key = key.Remove(key.Length - 1);
                key = Char.ToUpper(key[0]) + key.Substring(1);

                url += "(" + key + ")/" + ds.ArrayPropertyName;
            }

            return url;
        }

        /// <summary>
        /// Shape of the OData reply: the context, the paging flag and the rows under Value.
        /// </summary>
        public class EntityData
        {
            [JsonProperty(PropertyName = "@odata.context")]
            public string Context { get; set; }
            public bool MoreDataExists { get; set; }
            [JsonProperty(PropertyName = "Value")]
            public JArray Result { get; set; }
        }
    }
}
