/*
 * Kinds of procedure call, with Unknown as zero value and declared default; no member has
 * EnumMember text. Several names match argument classes in CpiCallArgs.cs, such as Set, Fetch,
 * While and Break. Values follow declaration order, so inserting a member mid-list renumbers all
 * later ones.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(CpiExecuteCallMethod.Unknown)]
    public enum CpiExecuteCallMethod
    {
        Unknown,
        If,
        Return,
        Exit,
        Set,
        Assistant,
        Dialog,
        Action,
        Function,
        Navigate,
        BulkNavigate,
        Toast,
        Confirm,
        Inquire,
        Alert,
        Print,
        Transfer,
        Receive,
        Upload,
        Barcode,
        Location,
        Sound,
        Copy,
        Refresh,
        Proc,
        Super,
        Error,
        Save,
        Delete,
        PerformAction,
        Create,
        Fetch,
        For,
        While,
        Count,
        Log,
        Debug,
        Trace,
        Break,
        CopyCustomFields
    }
}
