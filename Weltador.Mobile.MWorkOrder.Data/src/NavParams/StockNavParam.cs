using System.Runtime.Serialization;
using WelriVio.UI;
namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    /// <summary>
    /// Navigation parameter for the stock detail Page
    /// </summary>
    [DataContract]
    public class StockNavParam : NavigationParameter<StockNavParam>
    {
        /// <summary>
        /// Contract of the selected spare part
        /// </summary>
        [DataMember]
        public string Contract { get; private set; }

        /// <summary>
        /// Part number of the selected spare part
        /// </summary>
        [DataMember]
        public string PartNo { get; private set; }

        /// <summary>
        /// Creates an instance of <see cref="StockNavParam" />.
        /// </summary>
        public StockNavParam()
        {
        }

        /// <summary>
        /// Creates an instance of <see cref="StockNavParam" />.
        /// </summary>
        /// <param name="contract">Organisation Id</param>
        /// <param name="partNo">Part Id</param>
        /// <returns></returns>
        public static StockNavParam FromStock(string contract, string partNo)
        {
            // Both values are stored as given; null is not rejected.
            return new StockNavParam { Contract = contract, PartNo = partNo };
        }
    }
}
