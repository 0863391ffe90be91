using System.Runtime.Serialization;
using WelriVio.UI;
namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    /// <summary>
    /// Navigation parameter for the PoReceive page
    /// </summary>
    [DataContract]
    public class PoReceiptNavParam : NavigationParameter<PoReceiptNavParam>
    {
        /// <summary>
        /// Order No
        /// </summary>
        [DataMember]
        public string OrderNo { get; private set; }

        /// <summary>
        /// Line No
        /// </summary>
        [DataMember]
        public string LineNo { get; private set; }

        /// <summary>
        /// Release No
        /// </summary>
        [DataMember]
        public string ReleaseNo { get; private set; }

        /// <summary>
        /// Constructor to PoReceiveParam
        /// </summary>
        public PoReceiptNavParam()
        {
        }

        /// <summary>
        /// Creates a new PoReceiptNavParam instance.
        /// </summary>
        /// <param name="orderNo"></param>
        /// <param name="lineNo"></param>
        /// <param name="releaseNo"></param>
        /// <returns>PoReceiptNavParam</returns>
        public static PoReceiptNavParam Create(string orderNo, string lineNo, string releaseNo)
        {
            // All three keys are kept as strings exactly as given, with no parsing or check.
            return new PoReceiptNavParam
                   {
                       OrderNo = orderNo,
                       LineNo = lineNo,
                       ReleaseNo = releaseNo
                   };
        }
    }
}
