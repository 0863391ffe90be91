using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    /// <summary>
    /// There is no DefaultValue attribute, so the zero value WeltadorCurrency, JSON "ifscurrency",
    /// stands in for an unset format.
    /// </summary>
    [JsonConverter(typeof(CpiEnumConverter))]
    public enum CpiFormat
    {
        [EnumMember(Value = "ifscurrency")]
        WeltadorCurrency,
        [EnumMember(Value = "percentage")]
        Percentage,
        [EnumMember(Value = "uppercase")]
        Uppercase,
        [EnumMember(Value = "lowercase")]
        Lowercase,
		[EnumMember(Value = "decimal")]
		Decimal,
		Percent = Percentage
	}
}
