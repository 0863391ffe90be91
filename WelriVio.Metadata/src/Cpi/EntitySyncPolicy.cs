/*
 * Lists entity sync policies with explicit JSON names, read and written through CpiEnumConverter.
 * Batch is both the declared default and the zero value. The last four members are aliases of
 * earlier ones.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    /// <summary>
    /// ClientCache maps to the JSON name "Cached", which is not its member name.
    /// </summary>
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(EntitySyncPolicy.Batch)]
    public enum EntitySyncPolicy
    {
        [EnumMember(Value = "Batch")]
        Batch,
        [EnumMember(Value = "OnlineOnly")]
        OnlineOnly,
        [EnumMember(Value = "Cached")]
        ClientCache,
		[EnumMember(Value = "Push")]
		Push,
		[EnumMember(Value = "GroupedPush")]
		GroupedPush,
		[EnumMember(Value = "Incoming")]
		Incoming,
		[EnumMember(Value = "None")]
		None,
		[EnumMember(Value = "ScrollBased")]
		ScrollBased,
		[EnumMember(Value = "Include")]
		Include,
		/// <summary>
		/// Aliases reuse existing numbers. UseCache equals ClientCache (2), Remote and
		/// NoSyncOffline equal OnlineOnly (1), and Removed equals None (6), so comparisons treat
		/// each alias as its target.
		/// </summary>
		UseCache = ClientCache,
		Remote = OnlineOnly,
		NoSyncOffline = OnlineOnly,
		Removed = None
	}
}
