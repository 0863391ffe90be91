using System.Runtime.Serialization;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    /// <summary>
    /// Search criteria used to find execution instances.
    /// </summary>
    [DataContract]
    public class FindByKey
    {
        /// <summary>
        /// What to search by
        /// </summary>
        [DataMember]
        public FindBy FindBy { get; set; }

        /// <summary>
        /// First search key
        /// </summary>
        [DataMember]
        public string Key1 { get; set; }

        /// <summary>
        /// Second search key
        /// </summary>
        [DataMember]
        public string Key2 { get; set; }

        /// <summary>
        /// Creates an instance of <see cref="FindByKey"/>.
        /// </summary>
        public FindByKey()
        {
        }
    }
}
