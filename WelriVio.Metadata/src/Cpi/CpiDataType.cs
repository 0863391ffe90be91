/*
 * Lists the data types a Cpi value can declare, read and written through CpiEnumConverter. The
 * trailing members are aliases that reuse the numbers of earlier members rather than adding new
 * ones.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    /// <summary>
    /// With no EnumMember values, the converter has only the member names to match against.
    /// </summary>
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(CpiDataType.Unknown)]
    public enum CpiDataType
    {
        Unknown,
        Text,
        LongText,
        Number,
        TimestampUtc,
        Integer,
        Timestamp,
        Date,
        Time,
        Enumeration,
        Boolean,
        Lookup,
        Binary,
        Stream,
        Structure,
        Entity,
        Collection,
        /// <summary>
        /// Aliases take no new numbers. Varchar and String equal Text (1), and DateTime equals
        /// Timestamp (6), so once parsed they cannot be told apart from those members.
        /// </summary>
        Varchar = Text,
        String = Text,
        DateTime = Timestamp,
        LargeBinary = Binary,
        Streamable = Stream,
        /// <summary>
        /// Array equals Entity (15), but Array_Detail equals Structure (14).
        /// </summary>
        Array = Entity,
        Array_Detail = Structure
    }
}
