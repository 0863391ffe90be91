/*
 * Kinds of control, each with a lowercase EnumMember text except Unknown, which is the zero value
 * and the declared default. Numeric values follow declaration order, so inserting a member before
 * AddressField shifts every later value and changes any stored number, while appending at the end
 * keeps them.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(CpiControlType.Unknown)]
    public enum CpiControlType
    {
        Unknown,
        [EnumMember(Value = "field")]
        Field,
        [EnumMember(Value = "badge")]
        Badge,
        [EnumMember(Value = "image")]
        Image,
        [EnumMember(Value = "signature")]
        Signature,
        [EnumMember(Value = "lookup")]
        Lookup,
        [EnumMember(Value = "static")]
        Static,
        [EnumMember(Value = "state")]
        State,
        [EnumMember(Value = "computedfield")]
        ComputedField,
        [EnumMember(Value = "itempicker")]
        ItemPicker,
        [EnumMember(Value = "radiogroup")]
        RadioGroup,
        [EnumMember(Value = "addressfield")]
        AddressField
    }
}
