/*
 * Identifies one operation by work order number and row number; FromOperation sets the pair, and
 * the private setters keep it fixed once built.
 */
using System.Runtime.Serialization;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    public class OperationNavParam : NavigationParameter<OperationNavParam>
    {
        [DataMember]
        public long WoNo { get; private set; }
        [DataMember]
        public long RowNo { get; private set; }

        public OperationNavParam()
        {
        }

        public static OperationNavParam FromOperation(long woNo, long rowNo)
        {
            return new OperationNavParam()
            {
                WoNo = woNo,
                RowNo = rowNo
            };
        }
    }
}
