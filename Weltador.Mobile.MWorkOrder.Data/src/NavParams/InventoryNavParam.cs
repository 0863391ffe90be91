/*
 * Describes a stock item by site contract and part, plus location, lot, serial, revision,
 * configuration and transport identifiers, all serialized through their DataMember properties.
 * Every setter is private, so only this class or the data-contract serializer fills them.
 */
using System.Runtime.Serialization;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    [DataContract]
    public class InventoryNavParam : NavigationParameter<InventoryNavParam>
    {
        [DataMember]
        public string Contract { get; private set; }
        [DataMember]
        public string PartNo { get; private set; }
        [DataMember]
        public long ActivitySeq { get; private set; }
        [DataMember]
        public string ConfigId { get; private set; }
        [DataMember]
        public string EngChgLevel { get; private set; }
        [DataMember]
        public string LocNo { get; private set; }
        [DataMember]
        public string LotBatchNo { get; private set; }
        [DataMember]
        public string SerialNo { get; private set; }
        [DataMember]
        public string WaivDevRejNo { get; private set; }
        [DataMember]
        public long LineNo { get; private set; }
        [DataMember]
        public long TransportTaskId { get; private set; }

        /// <summary>
        /// Fills only Contract and PartNo; the remaining strings stay null and the numbers stay 0.
        /// </summary>
        public static InventoryNavParam FromStockMove(string contract, string partNo)
        {
            return new InventoryNavParam()
            {
                Contract = contract,
                PartNo = partNo
            };
        }

        public InventoryNavParam()
        {
        }
    }
}
