/*
 * Field display styles without EnumMember texts, where IconAndText is the zero value and declared
 * default.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(CpiFieldStyle.IconAndText)]
    public enum CpiFieldStyle
    {
        IconAndText,
        TextOnly,
        IconOnly
    }
}
