/*
 * Input hints for a field. Each EnumMember text matches its member name exactly, capitals
 * included, unlike the lowercase texts in most enums here. Paragraph is the zero value and the
 * declared default, so an uninitialized hint holds Paragraph.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(CpiHint.Paragraph)]
    public enum CpiHint
    {
        [EnumMember(Value = "Paragraph")]
        Paragraph,
        [EnumMember(Value = "Email")]
        Email,
        [EnumMember(Value = "Url")]
        Url,
        [EnumMember(Value = "Name")]
        Name,
        [EnumMember(Value = "PhoneNumber")]
        PhoneNumber,
        [EnumMember(Value = "MobileNumber")]
        MobileNumber,
        [EnumMember(Value = "UndialablePhoneNumber")]
        UndialablePhoneNumber,
        [EnumMember(Value = "Text")]
        Text,        
    }
}
