/*
 * Describes a stock movement either as a full stock record (site, part, location, lot, serial,
 * revision, configuration), as a line of a transport task, or only by a transport task or a
 * source. Each factory fills its own subset and leaves everything else null or 0, so which fields
 * carry meaning depends on the factory used.
 */
using System.Runtime.Serialization;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    [DataContract]
    public class StockMoveNavParam : NavigationParameter<StockMoveNavParam>
    {
        [DataMember]
        public long ActivitySeq { get; private set; }
        [DataMember]
        public string ConfigurationId { get; private set; }
        [DataMember]
        public string Contract { get; private set; }
        [DataMember]
        public string EngChgLevel { get; private set; }
        [DataMember]
        public string LocationNo { get; private set; }
        [DataMember]
        public string LotBatchNo { get; private set; }
        [DataMember]
        public string PartNo { get; private set; }
        [DataMember]
        public string SerialNo { get; private set; }
        [DataMember]
        public string WaivDevRejNo { get; private set; }
        [DataMember]
        public long LineNo { get; private set; }
        [DataMember]
        public long TransportTaskId { get; private set; }
        [DataMember]
        public string Source { get; private set; }

        public StockMoveNavParam()
        {
        }

        /// <summary>
        /// Sets all nine stock keys; LineNo and TransportTaskId stay 0 and Source stays null.
        /// </summary>
        public static StockMoveNavParam FromIncomingStock(long activitySeq, string configurationId, string contract, string engChgLevel, string locationNo, string lotBatchNo, string partNo, string serialNo, string waivDevRejNo)
        {
            return new StockMoveNavParam()
            {
                ActivitySeq = activitySeq,
                ConfigurationId = configurationId,
                Contract = contract,
                EngChgLevel = engChgLevel,
                LocationNo = locationNo,
                LotBatchNo = lotBatchNo,
                PartNo = partNo,
                SerialNo = serialNo,
                WaivDevRejNo = waivDevRejNo
            };
        }
        /// <summary>
        /// Takes the line number before the transport task id, the reverse of FromPlannedStock.
        /// </summary>
        public static StockMoveNavParam FromOutgoingStock(long lineNo, long transportTaskId)
        {
            return new StockMoveNavParam()
            {
                LineNo = lineNo,
                TransportTaskId = transportTaskId,
            };
        }

        /// <summary>
        /// Like FromOutgoingStock, but with the task id first and a waiver number added.
        /// </summary>
        public static StockMoveNavParam FromPlannedStock(long transportTaskId, long lineNo, string waivDevRejNo)
        {
            return new StockMoveNavParam()
            {
                TransportTaskId = transportTaskId,
                LineNo = lineNo,
                WaivDevRejNo = waivDevRejNo
            };
        }

        public static StockMoveNavParam FromTransportTask(long transportTaskId)
        {
            return new StockMoveNavParam()
            {
                TransportTaskId = transportTaskId
            };
        }

        /// <summary>
        /// Sets only Source; every numeric field stays 0.
        /// </summary>
        public static StockMoveNavParam FromTransportTaskSource(string source)
        {
            return new StockMoveNavParam()
            {
                Source = source
            };
        }
    }
}
