/*
 * Carries one allocation row id between views as a data-contract serializable navigation
 * parameter; its private setter means only FromAllocation fills it.
 */
using WelriVio.UI;
using System.Runtime.Serialization;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    [DataContract]
    public class AllocationNavParam : NavigationParameter<AllocationNavParam>
    {
        [DataMember]
        public long RowId { get; private set; }

        public static AllocationNavParam FromAllocation(long rowId)
        {
            return new AllocationNavParam()
            {
                RowId = rowId
            };
        }
    }
}
