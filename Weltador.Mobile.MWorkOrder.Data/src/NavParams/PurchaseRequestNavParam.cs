/*
 * Identifies a purchase requisition line of a work order: the work order number plus requisition,
 * line and release numbers, the last three held as strings. Create copies all four arguments
 * without checking for null or empty strings.
 */
using System.Runtime.Serialization;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    [DataContract]
    public class PurchaseRequestNavParam : NavigationParameter<PurchaseRequestNavParam>
    {
        [DataMember]
        public long WoNo { get; private set; }
        [DataMember]
        public string LineNo { get; private set; }
        [DataMember]
        public string ReleaseNo { get; private set; }
        [DataMember]
        public string RequisitionNo { get; private set; }

        public PurchaseRequestNavParam()
        {
        }

        public static PurchaseRequestNavParam Create(
            long woNo,
            string lineNo,
            string releaseNo,
            string requisitionNo)
        {
            return new PurchaseRequestNavParam()
            {
                WoNo = woNo,
                LineNo = lineNo,
                ReleaseNo = releaseNo,
                RequisitionNo = requisitionNo
            };
        }
    }
}
