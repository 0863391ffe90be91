/*
 * Identifies a spare part by part number and site contract; FromPart copies both strings as given,
 * with part number first in its argument order.
 */
using System.Runtime.Serialization;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    [DataContract]
    public class SparePartNavParam : NavigationParameter<SparePartNavParam>
    {
        [DataMember]
        public string PartNo { get; private set; }
        [DataMember]
        public string Contract { get; private set; }

        public SparePartNavParam()
        {
        }

        public static SparePartNavParam FromPart(string partNo, string contract)
        {
            return new SparePartNavParam()
            {
                PartNo = partNo,
                Contract = contract
            };
        }
    }
}
