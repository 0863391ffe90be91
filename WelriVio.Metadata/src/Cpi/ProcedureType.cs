/*
 * Lists the kinds of procedure a Cpi entry can name, read and written through CpiEnumConverter.
 * The members from Unknown through Action each carry an EnumMember JSON name. The last four
 * members are aliases that add no new numbers.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    /// <summary>
    /// The JSON names equal the member names; Unknown is both the zero value and the default.
    /// </summary>
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(ProcedureType.Unknown)]
    public enum ProcedureType
    {
        [EnumMember(Value = "Unknown")]
        Unknown,
        [EnumMember(Value = "EntityPrepare")]
        EntityPrepare,
        [EnumMember(Value = "EntityInsert")]
        EntityInsert,
        [EnumMember(Value = "EntityUpdate")]
        EntityUpdate,
        [EnumMember(Value = "EntityDelete")]
        EntityDelete,
        [EnumMember(Value = "Utility")]
        Utility,
        [EnumMember(Value = "Event")]
        Event,
        [EnumMember(Value = "Function")]
        Function,
        [EnumMember(Value = "Action")]
        Action,
        /// <summary>
        /// Insert, Update and Delete equal EntityInsert (2), EntityUpdate (3) and EntityDelete (4),
        /// and PerformAction equals Action (8). A check against EntityInsert therefore also matches
        /// a value set as Insert.
        /// </summary>
        Insert = EntityInsert,
        Update = EntityUpdate,
        Delete = EntityDelete,
        PerformAction = Action
    }
}
