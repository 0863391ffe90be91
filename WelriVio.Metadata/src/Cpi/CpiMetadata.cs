/*
 * Parses a buffer of UTF-8 text into an application and client metadata model and defines the JSON
 * shapes that model is made of. CpiMetadata.Create picks between two input formats. In the first,
 * blobs are joined by a separator character; the first blob holds application metadata and each
 * later one pairs a client name with its payload. In the second, a single JSON document either
 * wraps the full model in a "value" property or is one client on its own. The other classes are
 * bound by Newtonsoft.Json through their JsonProperty names, with expression fields read through
 * the CpiExpression converter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    public class CpiMetadata
    {
        /// <summary>
        /// Splits the buffer into blobs: the first blob is application metadata and each later blob
        /// is one client.
        /// </summary>
        public const char BlobSeparator = '\u001F';
        /// <summary>
        /// Separates a client's name from its payload inside one blob; in the first blob only the
        /// text before it is used.
        /// </summary>
        public const char BlobNameSeparator = '\u001E';

        /// <summary>
        /// A null buffer throws InvalidDataException. Whether the buffer contains BlobSeparator
        /// decides which format is parsed.
        /// </summary>
        internal static CpiMetadata Create(byte[] cpi)
        {
            if (cpi == null) { throw new InvalidDataException("cpi"); }

            string cpiString;

            using (System.IO.Stream stream = new MemoryStream(cpi))
            using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stream))
            using (JsonReader reader = new JsonTextReader(streamReader))
            {
                // The whole buffer is decoded here, so the blob branch never reads from the JSON
                // reader; only the single-document branch consumes it.
                cpiString = Encoding.UTF8.GetString(cpi, 0, cpi.Length);

                if (cpiString.Contains(BlobSeparator.ToString()))
                {
                    // RemoveEmptyEntries drops empty blobs, so repeated or trailing separators add
                    // no entries.
                    var blobs = cpiString.Split(new char[] { BlobSeparator }, StringSplitOptions.RemoveEmptyEntries);

                    CpiAppMetadata appMeta = null;
                    // Sized for every blob but the first. Example: app text, separator, n1
                    // name-separator json1, separator, n2 name-separator json2 splits into three
                    // blobs, giving the app from the first and two client slots filled in order.
                    var cpiClients = new CpiClientMetadata[blobs.Length - 1];
                    var index = 0;
                    var first = true;

                    foreach (var item in blobs)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            // A client blob must contain the name separator, because parts[1] is
                            // read below.
                            var parts = item.Split(BlobNameSeparator);
                            if (first)
                            {
                                // Only the text before any name separator is parsed.
                                // CpiAppMetadata.Create expects that text to be a JSON object with
                                // a "value" property.
                                appMeta = CpiAppMetadata.Create(Encoding.UTF8.GetBytes(parts[0]));
                                first = false;
                            }
                            else
                            {
                                var byteData = Encoding.UTF8.GetBytes(parts[1]);

                                //Clients
                                var cpiClient = new CpiClientMetadata();
                                // Only Layout, Projection and Version are taken from the parsed
                                // result; the client's name comes from the blob itself.
                                var clientMeta = ClientMetadata.CreateClientMetaData(byteData);

                                cpiClient.Name = parts[0];
                                cpiClient.Layout = clientMeta.Layout;
                                cpiClient.Projection = clientMeta.Projection;
                                cpiClient.Version = clientMeta.Version;
                                cpiClients[index] = cpiClient;
                                index += 1;
                            }
                        }
                    }
                    return new CpiMetadata { App = appMeta, Clients = cpiClients };
                }
                else
                {
                    // MaxDepth caps JSON nesting at 128 levels; deeper input makes reading throw.
                    var serializer = JsonSerializer.CreateDefault(new JsonSerializerSettings { MaxDepth = 128 });
                    var root = serializer.Deserialize<JObject>(reader);
                    // A "value" property marks a wrapper around the full model. Its text is parsed
                    // again as JSON, must be an object, and is then bound to CpiMetadata with both
                    // app and clients.
                    if (root.Property("value") != null)
                    {
                        // ODATA-JSON data
                        var content = (JObject)JsonConvert.DeserializeObject(root.GetValue("value").ToString());
                        return serializer.Deserialize<CpiMetadata>(content.CreateReader());
                    }
                    else
                    {
                        // Without "value" the root is taken as one client, so App stays null and
                        // Clients has exactly one element.
                        var cl = serializer.Deserialize<CpiClientMetadata>(root.CreateReader());
                        return new CpiMetadata
                        {
                            Clients = new CpiClientMetadata[] { cl }
                        };
                    }
                }
            }
        }

        [JsonProperty("app")]
        public CpiAppMetadata App { get; set; }

        [JsonProperty("clients")]
        public CpiClientMetadata[] Clients { get; set; }

        /// <summary>
        /// A null or empty name returns the first client. Otherwise it returns the first client
        /// whose name matches exactly by ordinal string equality. It returns null when Clients is
        /// null, empty or has no match.
        /// </summary>
        public CpiClientMetadata GetClientMetadata(string name = null)
        {
            if (string.IsNullOrEmpty(name))
                return Clients?.FirstOrDefault();
            else
                return Clients?.Where(x => x.Name == name).FirstOrDefault();
        }

        /// <summary>
        /// Runs lazily as an iterator: nothing executes until enumeration, and a null or empty
        /// Clients yields an empty sequence rather than null.
        /// </summary>
        public IEnumerable<CpiClientMetadata> GetClients()
        {
            if (Clients != null && Clients.Length > 0)
            {
                foreach (var client in Clients)
                {
                    yield return client;
                }
            }
        }

        /// <summary>
        /// Yields one projection per client in array order, including null for a client without a
        /// projection.
        /// </summary>
        public IEnumerable<CpiProjection> GetProjections()
        {
            if (Clients != null && Clients.Length > 0)
            {
                foreach (var client in Clients)
                {
                    yield return client.Projection;
                }
            }
        }

    }
    public class CpiAppMetadata
    {
        [JsonProperty("contactwidgetmappings")]
        public CpiContactWidgetMappings ContactWidgetMappings { get; set; }

        [JsonProperty("syncentities")]
        public CpiSyncEntities SyncEntities { get; set; }

        [JsonProperty("statusindicators")]
        public Dictionary<string, StatusIndicator> StatusIndicators { get; set; }

        /// <summary>
        /// Unwraps two layers: the outer object's "value" token is turned back into text and
        /// reparsed as a JSON object, then only its "app" property is bound. The value can be a
        /// JSON string holding JSON or an embedded object, since ToString yields JSON text either
        /// way. A missing "value" or "app" makes the chained calls throw.
        /// </summary>
        internal static CpiAppMetadata Create(byte[] cpi)
        {
            if (cpi == null) { throw new InvalidDataException("cpi"); }

            using (System.IO.Stream stream = new MemoryStream(cpi))
            using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stream))
            using (JsonReader reader = new JsonTextReader(streamReader))
            {
                // A plain serializer is used, so the depth cap set in CpiMetadata.Create does not
                // apply here.
                var serializer = new JsonSerializer();
                var jObject = JObject.Load(reader);
                JObject root = (JObject)JsonConvert.DeserializeObject(jObject.GetValue("value").ToString());
                return serializer.Deserialize<CpiAppMetadata>(root.GetValue("app").CreateReader());
            }
        }
    }

    public class CpiClientMetadata
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("projection")]
        public CpiProjection Projection { get; set; }

        [JsonProperty("layout")]
        public CpiLayout Layout { get; set; }

        /// <summary>
        /// Same "value" unwrapping as CpiAppMetadata.Create, but the whole reparsed object is bound
        /// as one client.
        /// </summary>
        internal static CpiClientMetadata Create(byte[] cpi)
        {
            if (cpi == null) { throw new InvalidDataException("cpi"); }

            using (System.IO.Stream stream = new MemoryStream(cpi))
            using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stream))
            using (JsonReader reader = new JsonTextReader(streamReader))
            {
                var serializer = new JsonSerializer();
                var jObject = JObject.Load(reader);
                JObject root = (JObject)JsonConvert.DeserializeObject(jObject.GetValue("value").ToString());
                return serializer.Deserialize<CpiClientMetadata>(root.CreateReader());
            }
        }

        /// <summary>
        /// Decodes the bytes as UTF-8; StreamReader also consumes a leading byte order mark if
        /// present.
        /// </summary>
        public static string BinaryToText(byte[] data)
        {
            using (var s = new MemoryStream(data))
            using (var t = new StreamReader(s, Encoding.UTF8)) return t.ReadToEnd();
        }
    }

    public class CpiProjection
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("service")]
        public string Service { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Every map on a projection is keyed by the JSON property name of each entry.
        /// </summary>
        [JsonProperty("contains")]
        public Dictionary<string, CpiContains> Contains { get; set; }

        [JsonProperty("enumerations")]
        public Dictionary<string, CpiEnumeration> Enumerations { get; set; }

        [JsonProperty("entities")]
        public Dictionary<string, CpiEntity> Entities { get; set; }

        [JsonProperty("structures")]
        public Dictionary<string, CpiStructure> Structures { get; set; }

        [JsonProperty("actions")]
        public Dictionary<string, CpiAction> Actions { get; set; }

        [JsonProperty("functions")]
        public Dictionary<string, CpiFunction> Functions { get; set; }

        [JsonProperty("procedures")]
        public Dictionary<string, CpiProc> Procedures { get; set; }
    }

    public class CpiContains
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("entity")]
        public string Entity { get; set; }

        [JsonProperty("array")]
        public bool Array { get; set; }

        /// <summary>
        /// Kept as a raw JSON object and not interpreted by this class.
        /// </summary>
        [JsonProperty("offlinefilter")]
        public JObject Filter { get; set; }
    }

    public class CpiEnumeration
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("values")]
        public string[] Values { get; set; }

        [JsonProperty("labels")]
        public CpiEnumerationLabel[] Labels { get; set; }
    }

    public class CpiEnumerationLabel
    {
        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }

    public class CpiEntitySyncPolicy
    {
        /// <summary>
        /// Nullable, so a missing "type" stays null instead of taking the enum's default value.
        /// </summary>
        [JsonProperty("type")]
        public EntitySyncPolicy? Type { get; set; }

        [JsonProperty("cacheInvalidation")]
        public CpiCacheInvalidation CacheInvalidation { get; set; }
    }

    public class CpiQuery
    {
        [JsonProperty("from")]
        public CpiQueryFrom From { get; set; }

        /// <summary>
        /// Bound through CpiExpressionConverter, so only an object or boolean gives an expression;
        /// a string or number here leaves Where null.
        /// </summary>
        [JsonProperty("where")]
        public CpiExpression Where { get; set; }

        [JsonProperty("joins")]
        public CpiQueryJoin[] Joins { get; set; }

        [JsonProperty("select")]
        public CpiQuerySelect Select { get; set; }
    }

    public class CpiQueryFrom
    {
        [JsonProperty("entity")]
        public string Entity { get; set; }

        [JsonProperty("alias")]
        public string Alias { get; set; }
    }

    public class CpiQueryJoin
    {
        [JsonProperty("type")]
        public CpiJoinType Type { get; set; }

        [JsonProperty("entity")]
        public string Entity { get; set; }

        [JsonProperty("alias")]
        public string Alias { get; set; }

        /// <summary>
        /// Follows the same converter rule as Where: a non-object, non-boolean token leaves On
        /// null.
        /// </summary>
        [JsonProperty("on")]
        public CpiExpression On { get; set; }
    }

    public class CpiQuerySelect
    {
        [JsonProperty("distinct")]
        public bool Distinct { get; set; }

        [JsonProperty("columns")]
        public CpiQueryResultColumn[] Columns { get; set; }
    }

    public class CpiQueryResultColumn
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("as")]
        public string As { get; set; }
    }
    public static class CpiCrudTypeExtensions
    {
        /// <summary>
        /// True only when every bit of type is set in crudType. Example: if crudType holds the Read
        /// and Create flags, Read passes but Read combined with Update fails. A zero-valued type
        /// always passes.
        /// </summary>
        public static bool CanUse(this CpiCrudType crudType, CpiCrudType type) => (crudType & type) == type;
        /// <summary>
        /// Removes every bit of flag and leaves the other bits unchanged.
        /// </summary>
        public static CpiCrudType ClearFlags(this CpiCrudType value, CpiCrudType flag) => value & ~flag;
        public static CpiCrudType AddFlags(this CpiCrudType value, CpiCrudType flag) => value | flag;
    }
    public class CpiCacheInvalidation
    {
        [JsonProperty("interval")]
        public InvalidationPeriod Interval { get; set; }

        [JsonProperty("time")]
        public string Time { get; set; }

        [JsonProperty("period")]
        public string Period { get; set; }
    }

    public class CpiAttribute
    {
        [JsonProperty("keygeneration")]
        public CpiKeyGeneration KeyGeneration { get; set; }

        [JsonProperty("datatype")]
        public CpiDataType Datatype { get; set; }

        /// <summary>
        /// Nullable numeric and format settings stay null when the JSON omits them, so absence
        /// differs from zero.
        /// </summary>
        [JsonProperty("format")]
        public CpiFormat? Format { get; set; }

        [JsonProperty("subtype")]
        public string Subtype { get; set; }

        [JsonProperty("size")]
        public int? Size { get; set; }

        [JsonProperty("scale")]
        public int? Scale { get; set; }

        [JsonProperty("precision")]
        public int? Precision { get; set; }

        [JsonProperty("FromEntity")]
        public string FromEntity { get; set; }
    }

    public class CpiReference
    {
        [JsonProperty("target")]
        public string Target { get; set; }

        [JsonProperty("mapping")]
        public Dictionary<string, string> Mapping { get; set; }

        [JsonProperty("prefetch")]
        public Dictionary<string, string> Prefetch { get; set; }
    }

    public class CpiArray
    {
        [JsonProperty("target")]
        public string Target { get; set; }

        [JsonProperty("mapping")]
        public Dictionary<string, string> Mapping { get; set; }

        [JsonProperty("offlinefilter")]
        public JObject Filter { get; set; }
    }

    public class CpiStructure : ICpiTable
    {
        [JsonProperty("attributes")]
        public Dictionary<string, CpiAttribute> Attributes { get; set; }

        [JsonProperty("references")]
        public Dictionary<string, CpiReference> References { get; set; }

        [JsonProperty("arrays")]
        public Dictionary<string, CpiArray> Arrays { get; set; }
    }

    public class CpiAction
    {
        [JsonProperty("syncpolicy")]
        public CpiProcSyncPolicy SyncPolicy { get; set; }

        [JsonProperty("transactionGroup")]
        public string TransactionGroup { get; set; }

        [JsonProperty("returnType")]
        public CpiTypeInfo ReturnType { get; set; }

        [JsonProperty("ludependencies")]
        public string[] LuDependencies { get; set; }

        [JsonProperty("parameters")]
        public CpiParam[] Parameters { get; set; }
    }

    public class CpiFunction
    {
        [JsonProperty("syncpolicy")]
        public CpiProcSyncPolicy SyncPolicy { get; set; }

        [JsonProperty("transactionGroup")]
        public string TransactionGroup { get; set; }

        [JsonProperty("returnType")]
        public CpiTypeInfo ReturnType { get; set; }

        [JsonProperty("ludependencies")]
        public string[] LuDependencies { get; set; }

        [JsonProperty("parameters")]
        public CpiParam[] Parameters { get; set; }

        /// <summary>
        /// Internal properties are skipped by Newtonsoft's default contract resolver, so these are
        /// never filled from the JSON.
        /// </summary>
        internal bool UsesOnlineCall { get; set; }
        internal string[] DependantEntities { get; set; }
    }

    public class CpiProcSyncPolicy
    {
        [JsonProperty("type")]
        public ProcSyncPolicy? Type { get; set; }
    }
}
