/*
 * Navigation parameter holding one data-contract-serialised PM number; the private setter leaves
 * FromPmNo as the way to create a filled instance in code.
 */
using System.Runtime.Serialization;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    [DataContract]
    public class PmNavParam : NavigationParameter<PmNavParam>
    {
        [DataMember]
        public double PmNo { get; private set;}

        public static PmNavParam FromPmNo(double pmNo)
        {
            return new PmNavParam() {PmNo = pmNo };
        }
    }

}
