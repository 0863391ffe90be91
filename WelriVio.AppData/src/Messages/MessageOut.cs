/*
 * Holds an outgoing client message and turns it into the JSON text sent to the server. Serialize
 * decides which fields to write from the batch flag and whether the type is ACTION or
 * BOUND_ACTION.
 */
using System.Collections.Generic;
using WelriVio.Metadata;
using Newtonsoft.Json.Linq;
using MessageType = WelriVio.Data.Sync.MessageType;

namespace WelriVio.AppData.Messages
{
    public class MessageOut
    {

        public long ClientMessageId { get; set; }

        public bool Failing { get; set; }

        public string FailingReason { get; set; }

        public MessageType MessageType { get; set; }

        public string Projection { get; set; }

        public string EntitySetName { get; set; }
        
        public string ArraySource { get; set; }

        public string ObjState { get; set; }

        public MessageTableData Data { get; set; }

        public Dictionary<string, object> LobAttributeTypes { get; set; }

        /// <summary>
        /// DeviceId is written only outside a batch, and CrudOperation (the lowercased type name)
        /// only for non-action types. Entity and Action names appear only in a batch. Data must be
        /// set with RowData, because every column is read from it.
        /// </summary>
        public string Serialize(bool isBatch, int deviceId)
        {
            var json = new JObject();
            bool isActionMessageType = this.MessageType == MessageType.ACTION || this.MessageType == MessageType.BOUND_ACTION;
            if (!isBatch)
            {
                json.Add(@"DeviceId", deviceId);
            }
            json.Add("MessageId", this.ClientMessageId);
            if (!isActionMessageType)
            {
                json.Add(@"CrudOperation", this.MessageType.ToString().ToLowerInvariant());
            }
            json.Add(@"Projection", this.Projection);

            if (isBatch)
            {
                if (this.MessageType == MessageType.BOUND_ACTION)
                {
                    // TableName must contain a dot, as in "Order.Release": the part before it
                    // becomes the server entity name and the part after it is the action; without
                    // a dot, index 1 throws.
                    string[] actionValues = this.Data.TableName.Split('.');
                    json.Add("Entity", RemoteNaming.ToServerEntityName(actionValues[0]));
                    json.Add("Action", actionValues[1]);
                }
                else if (this.MessageType == MessageType.ACTION)
                {
                    json.Add("Action", this.Data.TableName);
                }
                else
                {
                    json.Add(@"Entity", RemoteNaming.ToServerEntityName(this.Data.TableName));
                }
            }
            
            var dataJson = new JObject();
            foreach (var data in this.Data.RowData.ColumnData)
            {
                // objstate is left out of Data and stored in ObjState instead, so calling
                // Serialize also changes this object.
                if (data.Key.Equals(@"objstate"))
                {
                    this.ObjState = data.Value.ToString();
                    continue;
                }
                // Action messages keep column names as given; all others are converted to server
                // attribute names, and null values are written as JSON null.
                string columnName = isActionMessageType ? data.Key : RemoteNaming.ToServerAttributeName(data.Key);
                dataJson.Add(columnName, data.Value == null ? null : JToken.FromObject(data.Value));
            }

            json.Add(@"Data", dataJson);
            return MessageUtils.JObjectToString(json);
        }
    }
}
