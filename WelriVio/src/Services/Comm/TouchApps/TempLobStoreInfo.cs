/*
 * Creates a temporary LOB entry through a projection's FndTempLobs set and reads back the created
 * entry. The body names the projection as CreatedByModule. The reply goes through Newtonsoft's
 * serializer into a new instance wrapped in an ExecuteResult. Helper methods turn a JSON row, plus
 * its expanded references, into an EntityRecord using Query's data source metadata and
 * ClientKeysMapper, so both must be set before they run.
 */
using System;
using System.Collections.Generic;
using Weltador.Cloud.Client.Entities;
using WelriVio.Database;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using Weltador.Cloud.Client.Interfaces;
using Newtonsoft.Json.Linq;
using Weltador.Cloud.Client.Utils;
using WelriVio.AppData;
using WelriVio.AppData.Execution;
using WelriVio.AppData.KeyMapping;
using WelriVio.AppData.Messages;
using WelriVio.Data;
using WelriVio.Metadata;

namespace WelriVio.Services.Comm.TouchApps
{
    [DataContract]
    public class TempLobStoreInfo : AppResource, ICustomResourceSerializer
    {
        /// <summary>
        /// Converts resource to correct server url
        /// </summary>
        public override string ResourceName => $"{ProjectionName}.svc/FndTempLobs";

        [DataMember(Name = "@odata.etag")]
        public string ETagString { get; set; }

        [DataMember]
        public string ProjectionName { get; set; }

        [DataMember]
        public string LobId { get; set; }

        public EntityQuery Query { get; set; }

        public IClientKeysMapper ClientKeysMapper { get; set; }

        /// <summary>
        /// Only DataMember properties are filled; Query and ClientKeysMapper stay null on the
        /// returned resource.
        /// </summary>
        public object DeserializeJsonString(string jsonString)
        {
            TempLobStoreInfo resource;
            using (var stringReader = new System.IO.StringReader(jsonString))
            using (var jsonReader = new JsonTextReader(stringReader))
            {
                var serializer = new JsonSerializer();
                resource = serializer.Deserialize<TempLobStoreInfo>(jsonReader);
            }
            return new ExecuteResult(resource);
        }

        public object EmptyResponseHandling(bool isSuccess)
        {
            if (!isSuccess)
                return ExecuteResult.False;

            return ExecuteResult.True;
        }

        public string SerializeToJsonString()
        {
            JObject obj = new JObject();
            // ProjectionName is sent under CreatedByModule, not under its own name.
            obj.Add("CreatedByModule", ProjectionName);

            return MessageUtils.JObjectToString(obj);
        }

        /// <summary>
        /// Converts one JSON row and fills refRows per reference. A reference absent from the JSON
        /// is skipped. A JSON null stores an explicit null entry. A non-object value or a row that
        /// fails to convert is skipped. refRows stays null when nothing was recorded.
        /// </summary>
        private EntityRecord ReadRecord(JObject jRow, List<Tuple<string, IMetaTable>> refs)
        {
            IMetaTable table = Query.DataSource.Table;

            var row = (RemoteRow)MessageUtils.JObjectToRow(table, ClientKeysMapper, jRow);

            var refRows = default(Dictionary<string, RemoteRow>);
            if (refs != null)
            {
                foreach (var @ref in refs)
                {
                    // References are looked up by their server-side name but stored under the
                    // client name from refs.
                    string refName = RemoteNaming.ToServerEntityReferenceName(@ref.Item1);
                    var refToken = jRow[refName];
                    if (refToken == null)
                        continue;

                    if (refToken.Type == JTokenType.Null)
                    {
                        if (refRows == null)
                            refRows = new Dictionary<string, RemoteRow>();

                        refRows[@ref.Item1] = null;
                        continue;
                    }

                    if (!(jRow[refName] is JObject refJRow))
                        continue;

                    var refRow = (RemoteRow)MessageUtils.JObjectToRow(table, ClientKeysMapper, refJRow);
                    if (refRow == null)
                        continue;

                    if (refRows == null)
                        refRows = new Dictionary<string, RemoteRow>();

                    refRows[@ref.Item1] = refRow;
                }
            }
            return new EntityRecord(row, refRows);
        }

        /// <summary>
        /// Returns null when the entity has no references. References whose target has no table are
        /// skipped, so the list can be empty but not null.
        /// </summary>
        private List<Tuple<string, IMetaTable>> GetReferences()
        {
            var cpiRefs = Query.DataSource.Metadata.FindReferences(Query.DataSource.ProjectionName, Query.DataSource.EntityName);
            if (cpiRefs == null || cpiRefs.Count == 0)
                return null;

            var refs = new List<Tuple<string, IMetaTable>>();
            foreach (var cpiRef in cpiRefs)
            {
                IMetaTable metaTable = Query.DataSource.Metadata.GetTableForEntityName(cpiRef.Value.Target);
                if (metaTable != null)
                {
                    refs.Add(new Tuple<string, IMetaTable>(cpiRef.Key, metaTable));
                }
            }
            return refs;
        }
    }
}
