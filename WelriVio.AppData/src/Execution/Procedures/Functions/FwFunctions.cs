/*
 * Registry of built-in procedure functions, held in one fixed array and searched linearly by
 * namespace, name and argument count. Find splits the full name at its last dot and prefers an
 * exact parameter-count match, falling back to a function whose ParametersCount is negative.
 * FindPure runs the same lookup and keeps the result only when its namespace is the String,
 * DateTime or Convert one. ExecutionContext uses FindPure for contexts that are not procedures.
 */
using System.Linq;
using WelriVio.AppData.Execution.Procedures.Functions.Convert;
using WelriVio.AppData.Execution.Procedures.Functions.Date;
using WelriVio.AppData.Execution.Procedures.Functions.List;
using WelriVio.AppData.Execution.Procedures.Functions.Security;
using WelriVio.AppData.Execution.Procedures.Functions.String;
using WelriVio.AppData.Execution.Procedures.Functions.Sync;
using WelriVio.AppData.Execution.Procedures.Functions.System;
using WelriVio.AppData.Execution.Procedures.Functions.Attachment;

namespace WelriVio.AppData.Execution.Procedures.Functions
{
    /// <summary>
    /// The built-in functions that need no outside service, found by "Namespace.Name" and
    /// argument count. The String, DateTime and Convert ones use no procedure state and may also
    /// run in text expressions.
    /// </summary>
    internal static class FwFunctions
    {
        /// <summary>
        /// The first entry that matches wins, so among entries with the same namespace, name and
        /// count, order decides which one runs.
        /// </summary>
        private static readonly FwFunction[] All =
        {
            new StringLength(), new StringLike(), new StringRegexCount(), new StringRegexCount3(), new StringRegexCount4(),
            new StringRegexLike(), new StringRegexLike3(), new StringRegexReplace(), new StringRegexReplace4(),
            new StringRegexSubString(), new StringRegexSubString4(), new StringRegexSubString5(), new StringReplace(),
            new StringSubStringLength(), new StringToLower(), new StringToUpper(), new StringTokenize(), new StringTrim(),
            new StringTrim2(), new StringTrimEnd(), new StringTrimEnd2(), new StringTrimStart(), new StringTrimStart2(),
            new DateTimeAddYears(), new DateTimeAddMonths(), new DateTimeAddDays(), new DateTimeAddHours(),
            new DateTimeAddMinutes(), new DateTimeAddSeconds(), new DateTimeDate(), new DateTimeDate1(), new DateTimeDate3(),
            new DateTimeTime1(), new DateTimeTime3(), new DateTimeTimestamp(), new DateTimeTimestamp6(),
            new DateTimeDifferenceInDays(), new DateTimeDifferenceInHours(), new DateTimeToFormattedString(), new DateTimeToOracleFormat(),
            new ConvertToBoolean(), new ConvertToInteger(), new ConvertToNumber(), new ConvertToString(), new ConvertToTimestamp(),
            new ListAdd(), new ListClear(), new ListCount(), new ListGet(), new ListIndexOf(), new ListRemove(),
            new SecurityIsDocumentGranted(), new SecurityIsEntityReadGranted(), new SecurityIsEntityWriteGranted(), new SecurityIsMediaGranted(),
            new SyncClearAllTransactionSessions(), new SyncClearTransactionSession(), new SyncInitiateTransactionSession(), new SyncTransactionSessionExists(),
            new SystemCreateGuid(), new SystemGetGpsState(), new SystemGetParameter(), new SystemGetPkFromRowId(), new SystemGetServerKeys1(),
            new SystemGetServerKeys2(), new SystemHash(),
            new AttachmentConnectDocument(), new AttachmentConnectMedia(), new AttachmentCreateAndConnectDoc(), new AttachmentCreateAndConnectDoc3(),
            new AttachmentCreateAndConnectMedia(), new AttachmentCreateAndConnectMedia3(), new AttachmentGetDocFileExtensions(),
        };

        public static FwFunction Find(string fullName, int argCount)
        {
            // The last dot splits: "A.B.C" looks up namespace "A.B" and name "C". A null name, a
            // name without a dot, or one with a leading dot gives null.
            var dot = fullName?.LastIndexOf('.') ?? -1;
            if (dot <= 0)
                return null;

            var ns = fullName.Substring(0, dot);
            var name = fullName.Substring(dot + 1);
            // The exact argument count is tried first. A negative ParametersCount is the fallback
            // for any count, so with three arguments a three-parameter function is chosen over one
            // with a negative count.
            return All.FirstOrDefault(x => x.Namespace == ns && x.Name == name && x.ParametersCount == argCount)
                ?? All.FirstOrDefault(x => x.Namespace == ns && x.Name == name && x.ParametersCount < 0);
        }

        public static FwFunction FindPure(string fullName, int argCount)
        {
            var function = Find(fullName, argCount);
            // Only the namespace is tested, so every function in ConvertToString's namespace
            // passes, whatever its name.
            return function != null && (function.Namespace == StringFunction.FunctionNamespace
                || function.Namespace == DateTimeFunction.FunctionNamespace
                || function.Namespace == ConvertToString.FunctionNamespace) ? function : null;
        }
    }
}
