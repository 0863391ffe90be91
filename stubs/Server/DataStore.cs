// Stand-in for the backend server: its users, devices, table rows and message queues, loaded from data.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace WeltadorServerStub
{
    public sealed class DataStore
    {
        private const string DateFormat = "yyyy-MM-dd-HH.mm.ss";
        private const int DefaultPageSize = 100;

        private static readonly Regex RelativeDate = new Regex(@"^@today([+-]\d+)?(?: (\d\d):(\d\d))?$");

        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _passwords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _userIds = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string[]> _keys = new Dictionary<string, string[]>();
        private readonly Dictionary<string, string[]> _sequences = new Dictionary<string, string[]>();
        private readonly List<string> _tableOrder = new List<string>();
        private readonly Dictionary<string, List<JsonObject>> _tables = new Dictionary<string, List<JsonObject>>();
        private readonly Dictionary<int, Device> _devices = new Dictionary<int, Device>();
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
        private long _lastMessageId;
        private int _lastDeviceId;

        public string SystemId { get; private set; }

        public IEnumerable<string> Users => _userIds.Values;

        /// <summary>
        /// The data's "openId": the system also signs in with OpenID (see OpenIdProvider); null for the basic login only.
        /// </summary>
        public JsonObject OpenId { get; private set; }

        /// <summary>
        /// The data's "metadata": the app's client metadata (each client's name, version, projection) as MetaData hands it to the devices.
        /// </summary>
        public JsonObject Metadata { get; private set; }

        public static DataStore Load(string path)
        {
            var root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
            var store = new DataStore { SystemId = (string)root["systemId"] ?? string.Empty, OpenId = root["openId"] as JsonObject, Metadata = root["metadata"] as JsonObject };
            foreach (JsonObject user in root["users"].AsArray())
            {
                store._userIds[(string)user["user"]] = (string)user["user"];
                store._passwords[(string)user["user"]] = (string)user["password"];
            }
            foreach (var key in root["keys"].AsObject())
                store._keys[key.Key] = key.Value.AsArray().Select(x => (string)x).ToArray();
            foreach (var sequence in root["sequences"]?.AsObject() ?? new JsonObject())
                store._sequences[sequence.Key] = sequence.Value.AsArray().Select(x => (string)x).ToArray();
            foreach (var table in root["tables"].AsObject())
            {
                var rows = table.Value.AsArray().Select(x => x.DeepClone().AsObject()).ToList();
                foreach (var row in rows)
                {
                    foreach (var column in row.ToList())
                    {
                        if (column.Value is JsonValue value && value.TryGetValue(out string text) && RelativeDate.IsMatch(text))
                            row[column.Key] = ResolveDate(text);
                    }
                }
                store._tableOrder.Add(table.Key);
                store._tables[table.Key] = rows;
            }
            return store;
        }

        /// <summary>
        /// "@today", "@today+2", "@today-1 08:30": a date relative to the server's start, in the client's date format.
        /// </summary>
        private static string ResolveDate(string text)
        {
            var match = RelativeDate.Match(text);
            var date = DateTime.Today;
            if (match.Groups[1].Success)
                date = date.AddDays(int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture));
            if (match.Groups[2].Success)
                date = date.AddHours(int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture)).AddMinutes(int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture));
            return date.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The user id as the data file spells it, or null when the system id, user or password does not match.
        /// </summary>
        public string CheckPassword(string systemId, string user, string password)
        {
            if (SystemId.Length > 0 && !string.Equals(SystemId, systemId, StringComparison.OrdinalIgnoreCase))
                return null;
            return _passwords.TryGetValue(user, out var expected) && expected == password ? _userIds[user] : null;
        }

        public int Activate(string user)
        {
            lock (_lock)
            {
                var device = new Device(++_lastDeviceId, user);
                _devices[device.Id] = device;
                return device.Id;
            }
        }

        /// <summary>
        /// A row added in the back office: it is not sent to the devices.
        /// </summary>
        public void InsertRow(string table, JsonObject values, bool send)
        {
            foreach (var column in values.ToArray())
                if (column.Value is JsonValue value && value.TryGetValue(out string text) && RelativeDate.IsMatch(text))
                    values[column.Key] = ResolveDate(text);
            lock (_lock)
            {
                var row = Insert(table, values);
                if (send)
                    foreach (var device in _devices.Values.Where(x => x.Initialized && !x.Disabled))
                        Enqueue(device, "INSERT", null, TableData(table, row));
            }
        }

        public void Deactivate(int deviceId)
        {
            lock (_lock)
            {
                if (!_devices.TryGetValue(deviceId, out var device))
                    throw StubError.App("DEVICE_APP_NOT_ACTIVATED", "Device " + deviceId + " is not known");
                device.Disabled = true;
            }
        }

        /// <summary>
        /// The device named by the request body (MobileContext.DeviceId or DeviceId), which must be active and the user's.
        /// </summary>
        public Device CheckDevice(string user, JsonObject body)
        {
            var id = body?["MobileContext"]?["DeviceId"] ?? body?["DeviceId"];
            if (id == null || !int.TryParse(id.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var deviceId))
                throw StubError.App("DEVICE_APP_NOT_ACTIVATED", "The request names no device");
            lock (_lock)
            {
                if (!_devices.TryGetValue(deviceId, out var device) || !string.Equals(device.User, user, StringComparison.OrdinalIgnoreCase))
                    throw StubError.App("DEVICE_APP_NOT_ACTIVATED", "Device " + deviceId + " is not activated for " + user);
                if (device.Disabled)
                    throw StubError.App("DEVICE_DISABLED", "Device " + deviceId + " has been deactivated");
                return device;
            }
        }

        /// <summary>
        /// Drops whatever the device still had to fetch and queues a full first sync: INITSTARTED, INITDATA,
        /// one INSERT per row of every table, INITENDED.
        /// </summary>
        public void RequestInitialization(Device device)
        {
            lock (_lock)
            {
                device.Pending.Clear();
                device.Initialized = true;
                Enqueue(device, "INITSTARTED", null, null);
                Enqueue(device, "INITDATA", null, null);
                foreach (var table in _tableOrder)
                {
                    foreach (var row in _tables[table])
                        Enqueue(device, "INSERT", null, TableData(table, row));
                }
                Enqueue(device, "INITENDED", null, null);
            }
        }

        /// <summary>
        /// One SignAndFetch call: records the acknowledged message ids, applies the client's message if the request
        /// carries one (queueing its acknowledgement), and hands out the next pending messages, each only once.
        /// </summary>
        public JsonArray SignAndFetch(Device device, JsonObject body, int top)
        {
            lock (_lock)
            {
                if (!device.Initialized)
                    RequestInitialization(device);

                if (body?["ReceivedMessageIds"] is JsonArray received)
                {
                    foreach (var id in received)
                        device.Unacknowledged.Remove((long)id);
                }

                var outgoing = body?["MessageId"] != null;
                if (outgoing)
                    Apply(device, body);

                var maxRows = (int?)body?["MaxRows"] ?? 0;
                var count = maxRows > 0 ? maxRows : outgoing ? 0 : top > 0 ? top : DefaultPageSize;
                var result = new JsonArray();
                while (result.Count < count && device.Pending.Count > 0)
                {
                    var message = device.Pending.Dequeue();
                    device.Unacknowledged.Add((long)message["MessageId"]);
                    result.Add(message);
                }
                return result;
            }
        }

        public JsonObject RegisterPush(Device device, JsonObject body)
        {
            lock (_lock)
            {
                var result = body?.DeepClone().AsObject() ?? new JsonObject();
                var handle = (string)result["PnsHandle"];
                device.PushRegistrationId = string.IsNullOrEmpty(handle) ? null : device.PushRegistrationId ?? Guid.NewGuid().ToString("N");
                result["RegistrationId"] = device.PushRegistrationId;
                result.Remove("ExpirationTime");
                return result;
            }
        }

        public void PutFile(string path, string query, byte[] bytes)
        {
            lock (_lock)
                _files[FileKey(path, query)] = bytes;
        }

        public bool TryGetFile(string path, string query, out byte[] bytes)
        {
            lock (_lock)
                return _files.TryGetValue(FileKey(path, query), out bytes);
        }

        /// <summary>
        /// Names a stored file by its resource and key values, so the upload and the download call of one file meet:
        /// the Upload/Download suffix, the "__" call parameters, the operation parameter and a binary column segment
        /// after the key are left out, the attachment projection's stream functions stand for their entity sets, and
        /// numbers the calling device (__device_id) gave rows the server renumbered are the server's.
        /// </summary>
        private string FileKey(string path, string query)
        {
            var keyStart = path.IndexOf('(');
            var resource = keyStart < 0 ? path.TrimEnd('/') : path.Substring(0, keyStart);
            resource = resource.Substring(resource.LastIndexOf('/') + 1);
            resource = Regex.Replace(resource, "(Upload|Download)$", string.Empty);
            resource = resource == "GetDocFileStream" ? "EdmFileSet" : resource == "GetMediaFileStream" ? "MediaItemSet" : resource;

            var parameters = new JsonObject();
            string deviceId = null;
            var keyEnd = keyStart < 0 ? -1 : path.IndexOf(')', keyStart);
            var keyText = keyEnd < 0 ? string.Empty : path.Substring(keyStart + 1, keyEnd - keyStart - 1);
            foreach (var pair in keyText.Split(',').Concat((query ?? string.Empty).TrimStart('?').Split('&')))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                var name = Uri.UnescapeDataString(parts[0]).ToLowerInvariant();
                if (parts.Length == 2 && name == "__device_id")
                    deviceId = parts[1];
                else if (parts.Length == 2 && !name.StartsWith("__", StringComparison.Ordinal) && name != "operation")
                    parameters[name] = Uri.UnescapeDataString(parts[1]).Trim('\'');
            }
            // A document file named without its type and number is the original's first file.
            if (parameters.ContainsKey("doc_no"))
            {
                parameters["doc_type"] ??= "ORIGINAL";
                parameters["file_no"] ??= "1";
            }
            if (deviceId != null && int.TryParse(deviceId, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) && _devices.TryGetValue(id, out var device))
                ToServerNumbers(device, parameters, Array.Empty<string>());
            return resource + "|" + string.Join("&", parameters.OrderBy(x => x.Key, StringComparer.Ordinal).Select(x => x.Key + "=" + x.Value));
        }

        private void Apply(Device device, JsonObject body)
        {
            var clientMessageId = (long)body["MessageId"];
            if (device.Applied.Contains(clientMessageId))
                return;

            var operation = ((string)body["TransactionType"] ?? string.Empty).ToUpperInvariant();
            var data = ParseMessageData((string)body["MessageData"] ?? (string)body["MessageText"]);
            string table;
            JsonObject values;
            if (data.ContainsKey("Data"))
            {
                operation = ((string)data["CrudOperation"] ?? operation).ToUpperInvariant();
                table = LowerUnderscore((string)data["Entity"] ?? (string)data["Action"] ?? throw Invalid("The message names no entity"));
                values = new JsonObject(data["Data"].AsObject().Select(x => KeyValuePair.Create(LowerUnderscore(x.Key), x.Value?.DeepClone())));
                if (data.ContainsKey("Action"))
                    operation = "PERFORM";
            }
            else
            {
                if (data.Count != 1 || !(data.First().Value is JsonObject row))
                    throw Invalid("The message data must hold one table with one row");
                table = data.First().Key;
                values = row.DeepClone().AsObject();
            }

            JsonObject reply;
            var sent = values.DeepClone().AsObject();
            if (device.ServerKeys.TryGetValue(table + "|" + KeyValues(table, values), out var serverKey))
                foreach (var column in serverKey)
                    values[column.Key] = column.Value?.DeepClone();
            ToServerNumbers(device, values, _sequences.TryGetValue(table, out var own) ? own : Array.Empty<string>());
            switch (operation)
            {
                case "INSERT":
                    var keyUpdate = Renumber(device, table, sent, values);
                    reply = Insert(table, values);
                    if (keyUpdate != null)
                        Enqueue(device, "PRIMARY_KEY_UPDATE", null, keyUpdate.ToJsonString(StubServer.JsonOptions));
                    break;
                case "UPDATE":
                    reply = Update(table, values);
                    break;
                case "DELETE":
                    reply = Delete(table, values);
                    break;
                case "PERFORM":
                    reply = null;
                    break;
                default:
                    throw Invalid("Unknown operation '" + operation + "'");
            }

            device.Applied.Add(clientMessageId);
            Enqueue(device, operation, clientMessageId, reply == null ? null : TableData(table, ClientRow(device, table, reply, sent, values)));
            if (reply == null)
                return;
            foreach (var other in _devices.Values.Where(x => x != device && x.Initialized && !x.Disabled && string.Equals(x.User, device.User, StringComparison.OrdinalIgnoreCase)))
                Enqueue(other, operation, null, TableData(table, reply));
        }

        private JsonObject Insert(string table, JsonObject values)
        {
            if (!_tables.TryGetValue(table, out var rows))
            {
                rows = new List<JsonObject>();
                _tables[table] = rows;
                _tableOrder.Add(table);
            }
            if (_keys.TryGetValue(table, out var key))
            {
                var missing = key.Where(x => values[x] == null).ToArray();
                if (missing.Length > 0)
                    throw Invalid("The new " + table + " row has no " + string.Join(", ", missing));
                if (rows.Any(x => SameKey(key, x, values)))
                    throw Invalid("The " + table + " row " + KeyText(key, values) + " already exists");
            }
            rows.Add(values);
            return values;
        }

        /// <summary>
        /// A new row numbered by the device (a negative value in one of the table's sequence columns) gets the
        /// server's next numbers; the device keeps its own and learns the server's, and those of a key that holds a
        /// renumbered row's numbers, from the returned PRIMARY_KEY_UPDATE data (key values joined by U+001F, in the
        /// data file's key order).
        /// </summary>
        private JsonObject Renumber(Device device, string table, JsonObject sent, JsonObject values)
        {
            if (!_keys.TryGetValue(table, out var key))
                return null;
            var clientKey = new JsonObject(key.Select(x => KeyValuePair.Create(x, sent[x]?.DeepClone())));
            var columns = _sequences.TryGetValue(table, out var sequences) ? sequences : Array.Empty<string>();
            foreach (var column in columns.Where(x => Number(values[x]) < 0))
            {
                var next = (_tables.TryGetValue(table, out var rows) ? rows.Select(x => Number(x[column])).DefaultIfEmpty(0).Max() : 0) + 1;
                values[column] = values[column].GetValueKind() == System.Text.Json.JsonValueKind.String ? JsonValue.Create(next.ToString(CultureInfo.InvariantCulture)) : JsonValue.Create(next);
            }
            var clientKeys = KeyValues(table, clientKey);
            var serverKeys = KeyValues(table, values);
            if (clientKeys == serverKeys)
                return null;
            var serverKey = new JsonObject(key.Select(x => KeyValuePair.Create(x, values[x]?.DeepClone())));
            device.ServerKeys[table + "|" + clientKeys] = serverKey;
            device.ClientKeys[table + "|" + serverKeys] = clientKey;
            device.Renumbered.Add((clientKey, serverKey));
            return new JsonObject { ["client_keys_map"] = new JsonObject { ["table_name"] = table, ["client_keys"] = clientKeys, ["server_keys"] = serverKeys } };
        }

        /// <summary>
        /// The row as the device knows it: a row it numbered itself keeps the device's key values, and the columns
        /// the server gave its own numbers in this message (applied) keep what the device sent.
        /// </summary>
        private JsonObject ClientRow(Device device, string table, JsonObject row, JsonObject sent, JsonObject applied)
        {
            var result = row.DeepClone().AsObject();
            if (device.ClientKeys.TryGetValue(table + "|" + KeyValues(table, row), out var clientKey))
                foreach (var column in clientKey)
                    result[column.Key] = column.Value?.DeepClone();
            foreach (var column in sent.Where(x => !SameValue(x.Value, applied[x.Key])))
                result[column.Key] = column.Value?.DeepClone();
            return result;
        }

        /// <summary>
        /// Numbers the device gave rows that the server renumbered, where a row refers to them, become the server's:
        /// a key's renumbered columns, under their own names or with a prefix (old_doc_no for doc_no), when they and
        /// the key's other columns hold the device's values. The row's own sequence columns are its own numbers.
        /// </summary>
        private static void ToServerNumbers(Device device, JsonObject values, string[] own)
        {
            var sent = values.DeepClone().AsObject();
            foreach (var (client, server) in device.Renumbered)
            {
                var changed = client.Where(x => !SameValue(x.Value, server[x.Key])).Select(x => x.Key).ToArray();
                var prefixes = sent.SelectMany(x => changed.Where(c => x.Key.EndsWith(c, StringComparison.Ordinal)).Select(c => x.Key.Substring(0, x.Key.Length - c.Length))).Distinct();
                foreach (var prefix in prefixes.ToArray())
                {
                    if (changed.Any(c => own.Contains(prefix + c) || !SameValue(sent[prefix + c], client[c]))
                        || client.Any(x => !changed.Contains(x.Key) && !SameValue(sent[prefix + x.Key] ?? sent[x.Key], x.Value)))
                        continue;
                    foreach (var column in changed)
                        values[prefix + column] = sent[prefix + column].GetValueKind() == System.Text.Json.JsonValueKind.String ? JsonValue.Create(server[column].ToString()) : server[column].DeepClone();
                }
            }
        }

        private string KeyValues(string table, JsonObject values)
        {
            return _keys.TryGetValue(table, out var key) ? string.Join("\u001F", key.Select(x => values[x]?.ToString())) : null;
        }

        private static long Number(JsonNode value)
        {
            return long.TryParse(value?.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? number : 0;
        }

        private JsonObject Update(string table, JsonObject values)
        {
            var row = Find(table, values, out _);
            foreach (var column in values)
                row[column.Key] = column.Value?.DeepClone();
            return row;
        }

        private JsonObject Delete(string table, JsonObject values)
        {
            var row = Find(table, values, out var key);
            _tables[table].Remove(row);
            return new JsonObject(key.Select(x => KeyValuePair.Create(x, row[x]?.DeepClone())));
        }

        private JsonObject Find(string table, JsonObject values, out string[] key)
        {
            if (!_keys.TryGetValue(table, out key) || key.Any(x => values[x] == null))
                throw Invalid("The " + table + " row is not identified by its key");
            var match = key;
            var row = _tables.TryGetValue(table, out var rows) ? rows.FirstOrDefault(x => SameKey(match, x, values)) : null;
            return row ?? throw Invalid("The " + table + " row " + KeyText(key, values) + " does not exist");
        }

        private static bool SameKey(string[] key, JsonObject a, JsonObject b)
        {
            return key.All(x => SameValue(a[x], b[x]));
        }

        private static bool SameValue(JsonNode a, JsonNode b)
        {
            if (a == null || b == null)
                return a == null && b == null;
            if (a is JsonValue va && b is JsonValue vb && va.TryGetValue(out decimal da) && vb.TryGetValue(out decimal db))
                return da == db;
            return a.ToString() == b.ToString();
        }

        private static string KeyText(string[] key, JsonObject values)
        {
            return string.Join(", ", key.Select(x => x + "=" + values[x]));
        }

        private static JsonObject ParseMessageData(string text)
        {
            if (string.IsNullOrEmpty(text))
                throw Invalid("The message carries no data");
            try
            {
                if (!text.TrimStart().StartsWith("{", StringComparison.Ordinal))
                {
                    using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(text)), CompressionMode.Decompress))
                    using (var reader = new StreamReader(gzip, Encoding.UTF8))
                        text = reader.ReadToEnd();
                }
                return JsonNode.Parse(text).AsObject();
            }
            catch (Exception e) when (!(e is StubError))
            {
                throw Invalid("The message data is not readable: " + e.Message);
            }
        }

        private static string LowerUnderscore(string name)
        {
            return Regex.Replace(Regex.Replace(name, "([a-z0-9])([A-Z])", "$1_$2"), "([A-Z])([A-Z][a-z])", "$1_$2").ToLowerInvariant();
        }

        private static StubError Invalid(string text)
        {
            return StubError.App("TRANSACTION_FAILED", text);
        }

        private static string TableData(string table, JsonObject row)
        {
            return new JsonObject { [table] = row.DeepClone() }.ToJsonString(StubServer.JsonOptions);
        }

        private void Enqueue(Device device, string type, long? relatedMessageId, string data)
        {
            var message = new JsonObject { ["MessageId"] = ++_lastMessageId, ["TransactionType"] = type };
            if (relatedMessageId.HasValue)
                message["RelatedMessageId"] = relatedMessageId.Value;
            if (data != null)
                message["MessageData"] = data;
            device.Pending.Enqueue(message);
        }

        public sealed class Device
        {
            internal Device(int id, string user)
            {
                Id = id;
                User = user;
            }

            internal int Id { get; }

            internal string User { get; }

            internal bool Disabled { get; set; }

            internal bool Initialized { get; set; }

            internal string PushRegistrationId { get; set; }

            internal Queue<JsonObject> Pending { get; } = new Queue<JsonObject>();

            internal HashSet<long> Unacknowledged { get; } = new HashSet<long>();

            internal HashSet<long> Applied { get; } = new HashSet<long>();

            /// <summary>
            /// Rows the device numbered itself: the server's key values by the device's key text, and back.
            /// </summary>
            internal Dictionary<string, JsonObject> ServerKeys { get; } = new Dictionary<string, JsonObject>();

            internal Dictionary<string, JsonObject> ClientKeys { get; } = new Dictionary<string, JsonObject>();

            /// <summary>
            /// The keys of those rows, the device's and the server's, in the order the server renumbered them.
            /// </summary>
            internal List<(JsonObject Client, JsonObject Server)> Renumbered { get; } = new List<(JsonObject Client, JsonObject Server)>();
        }
    }
}
