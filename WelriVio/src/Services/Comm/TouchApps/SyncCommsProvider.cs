/*
 * Maps the sync's requests onto TouchApps calls. RequestInitialization asks the server to
 * initialize the device. GetMessages fetches up to 100 server messages and acknowledges received
 * IDs. SendMessages posts each outgoing message as its own request through the same
 * GetMessagesAsync call. CreateResource builds every MessageResource with the app name and device
 * ID. ToMessageIn and ReadData turn answers into JsonMessageIn objects, and SerializeData writes
 * outgoing row data as JSON.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using WelriVio.Comm.TouchApps;
using WelriVio.Data.Sync;
using WelriVio.Services.Sync;
using WelriVio.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MessageType = WelriVio.Data.Sync.MessageType;

namespace WelriVio.Services.Comm.TouchApps
{
    /// <summary>
    /// Carries the sync over the TouchApps comms: SynchronizeNow asks the server to initialize the
    /// device, and SignAndFetch sends one local message or fetches the server's messages while
    /// acknowledging the ones already applied.
    /// </summary>
    public class SyncCommsProvider : ISyncCommsProvider
    {
        /// <summary>
        /// Used both as the resource's MaxRows and as the row limit passed to GetMessagesAsync.
        /// </summary>
        const int MaxMessagesPerFetch = 100;
        /// <summary>
        /// A four-digit year, then month and day split by dashes, a dash, and a 24-hour time split
        /// by dots. There is no fraction or offset, so a DateTime's Kind is not written.
        /// </summary>
        const string DateFormat = "yyyy-MM-dd-HH.mm.ss";

        readonly TouchAppsCommsBase _comms;
        readonly ILogger _logger;

        public SyncCommsProvider(TouchAppsCommsBase comms, ILogger logger)
        {
            _comms = comms ?? throw new ArgumentNullException(nameof(comms));
            _logger = logger;
        }

        public async Task RequestInitialization()
        {
            var resource = new InitializationResource { AppName = _comms.ClientInfo.AppName, DeviceId = _comms.DeviceId };
            var result = await _comms.DownloadCustomResourceAsync(resource, 0, 0);
            // Only a result equal to false counts as a refusal; null or any other value passes.
            if (Equals(result, false))
                throw new InvalidOperationException("The server did not start the initialization of device " + _comms.DeviceId);
        }

        public async Task<IEnumerable<MessageIn>> GetMessages(IEnumerable<long> receivedMessageIds, bool isInitializing = false)
        {
            var resource = CreateResource(MaxMessagesPerFetch, receivedMessageIds);
            var answer = await _comms.GetMessagesAsync(resource, MaxMessagesPerFetch, isInitializing);
            // A null answer gives an empty array; ToArray converts all rows now rather than on
            // each enumeration.
            return answer?.Select(ToMessageIn).ToArray() ?? new MessageIn[0];
        }

        /// <summary>
        /// Each message goes on its own, asking for no messages back.
        /// </summary>
        public async Task SendMessages(IEnumerable<MessageOut> messages)
        {
            foreach (var message in messages)
            {
                // Zero rows and no acknowledgements, so the request only delivers the message; the
                // answer is not read.
                var resource = CreateResource(0, Enumerable.Empty<long>());
                resource.MessageId = message.ClientMessageId;
                resource.TransactionType = message.MessageType.ToString();
                resource.MessageData = SerializeData(message.Data);
                await _comms.GetMessagesAsync(resource, 0, false);
            }
        }

        public Task<bool> IsAvailable()
        {
            return _comms.IsAvailable();
        }

        MessageResource CreateResource(int maxRows, IEnumerable<long> receivedMessageIds)
        {
            // ToArray takes a snapshot of the IDs; a null sequence throws ArgumentNullException
            // here.
            return new MessageResource
            {
                MaxRows = maxRows,
                ReceivedMessageIds = receivedMessageIds.ToArray(),
                MobileContext = new MobileContext
                {
                    AppName = _comms.ClientInfo.AppName,
                    DeviceId = _comms.DeviceId.ToString(CultureInfo.InvariantCulture)
                }
            };
        }

        MessageIn ToMessageIn(MessageResource resource)
        {
            // A missing MessageId becomes 0, and a TransactionType that does not parse, ignoring
            // case, becomes OTHER.
            return new JsonMessageIn
            {
                ServerMessageId = resource.MessageId ?? 0,
                ClientRelatedMessageId = resource.RelatedMessageId,
                MessageType = Enum.TryParse(resource.TransactionType, true, out MessageType messageType) ? messageType : MessageType.OTHER,
                InitializationError = resource.MessageText,
                TableData = ReadData(resource.MessageData),
                Logger = _logger
            };
        }

        /// <summary>
        /// The data is JSON, or JSON gzipped in base64. Dates stay text for JsonMessageIn to read.
        /// </summary>
        static JObject ReadData(string messageData)
        {
            if (string.IsNullOrEmpty(messageData))
                return null;

            // Only a leading '{' marks plain JSON. Anything else, JSON with leading whitespace
            // included, is treated as base64 and gunzipped as UTF-8 text.
            if (!messageData.StartsWith("{", StringComparison.Ordinal))
            {
                using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(messageData)), CompressionMode.Decompress))
                using (var reader = new StreamReader(gzip, Encoding.UTF8))
                {
                    messageData = reader.ReadToEnd();
                }
            }

            // DateParseHandling.None keeps date-like strings as string tokens; JObject.Load throws
            // when the text is not a JSON object.
            using (var reader = new JsonTextReader(new StringReader(messageData)) { DateParseHandling = DateParseHandling.None })
            {
                return JObject.Load(reader);
            }
        }

        /// <summary>
        /// Gives {"table": {"column": value}}, the shape the server sends its rows in.
        /// </summary>
        static string SerializeData(MessageTableData data)
        {
            // Example: table "T" with ID = 5 and NOTE = null gives {"T":{"ID":5,"NOTE":null}},
            // written without whitespace. DateTime values are written as DateFormat text instead
            // of JSON dates.
            var row = new JObject();
            foreach (var value in data.RowData.Data)
            {
                row.Add(value.Key, value.Value is DateTime date
                    ? new JValue(date.ToString(DateFormat, CultureInfo.InvariantCulture))
                    : value.Value == null ? JValue.CreateNull() : JToken.FromObject(value.Value));
            }

            return new JObject { { data.TableName, row } }.ToString(Formatting.None);
        }
    }
}
