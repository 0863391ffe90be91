using System.Runtime.Serialization;

using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    /// <summary>
    /// Navigation Parameters to be used when forwarding
    /// from the technical details view of a object to
    /// the technical details view of an instruction.
    /// </summary>
    [DataContract]
    public class ObjectTechnicalSummaryNavParam : NavigationParameter<ObjectTechnicalSummaryNavParam>
    {
        [DataMember]
        public long TechnicalSpecNo { get; set; }

        [DataMember]
        public string Attribute { get; set; }

        [DataMember]
        public bool Approved { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Note that the argument order puts description before approved, unlike the property
        /// order.
        /// </summary>
        public static ObjectTechnicalSummaryNavParam From(long technicalSpecNo, string attribute, string description, bool approved)
        {
            return new ObjectTechnicalSummaryNavParam
            {
                TechnicalSpecNo = technicalSpecNo,
                Attribute = attribute,
                Approved = approved,
                Description = description
            };
        }
    }
}
