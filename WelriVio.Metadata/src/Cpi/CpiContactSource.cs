/*
 * Contact source kinds without EnumMember texts, where Person is both the zero value and the
 * declared default.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
	[JsonConverter(typeof(CpiEnumConverter))]
	[DefaultValue(CpiContactSource.Person)]
	public enum CpiContactSource
	{
		Person,
		Supplier,
		Customer,
		User		
	}
}
