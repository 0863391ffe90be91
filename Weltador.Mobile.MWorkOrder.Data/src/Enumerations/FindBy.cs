/*
 * Five search modes serialized by member name through DataContract; a new member also needs
 * EnumMember, or DataContractSerializer throws when serializing it.
 */
using System;
using System.Runtime.Serialization;

namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    [DataContract]
    public enum FindBy
    {
        [EnumMember]
        Object,
        [EnumMember]
        ParentObject,
        [EnumMember]
        Structure,
        [EnumMember]
        Materials,
        [EnumMember]
        Site
    }
}
