/*
 * Two date functions turn a timestamp argument into text under the current culture. One applies a
 * .NET custom format as given, the other first rewrites Oracle-style tokens into .NET ones. Both
 * read a timestamp and a format from their two parameters and give null when either is missing.
 * The rewriting is plain sequential replacement, so token order matters.
 */
using WelriVio.Metadata.Cpi;
using System;
using System.Text;

namespace WelriVio.AppData.Execution.Procedures.Functions.Date
{
    /// <summary>
    /// Formats with a .NET custom format string under the current culture. A null timestamp or an
    /// empty format gives null.
    /// </summary>
    internal sealed class DateTimeToFormattedString : DateTimeFunction
    {
        public const string FunctionName = "ToFormattedString";

        public DateTimeToFormattedString()
            : base(FunctionName, 2) 
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            DateTime? ts = parameters[0].GetTimestamp();
            string format = parameters[1].GetString();
            return !(ts.HasValue && !string.IsNullOrEmpty(format))
                ? null
                : ts.Value.ToString(format);
        }
    }

    /// <summary>
    /// Tokens that are not rewritten reach .NET formatting unchanged.
    /// </summary>
    internal sealed class DateTimeToOracleFormat : DateTimeFunction
    {
        public const string FunctionName = "ToOracleFormat";

        public DateTimeToOracleFormat()
            : base(FunctionName, 2)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            DateTime? ts = parameters[0].GetTimestamp();
            string format = parameters[1].GetString();
            if (!ts.HasValue || string.IsNullOrEmpty(format))
            {
                return null;
            }
            // convert known Oracle formats to .NET equivalents
            format = format.Replace("YY", "yy");
            // MONTH goes before MON, or MON would turn it into "MMMTH".
            format = format.Replace("MONTH", "MMMM");
            format = format.Replace("MON", "MMM");
			format = format.Replace("DY", "ddd");
			format = format.Replace("DD", "dd");
			// HH24 is parked as H24 so the HH step skips it, then restored as 24-hour HH;
			// "DD-MON-YYYY HH24:MI" becomes "dd-MMM-yyyy HH:mm".
			format = format.Replace("HH24", "H24");
            format = format.Replace("HH12", "hh");
            format = format.Replace("HH", "hh");
            format = format.Replace("H24", "HH");
			format = format.Replace("MI", "mm");
			format = format.Replace("SS", "ss");
            return !(ts.HasValue && !string.IsNullOrEmpty(format))
                ? null
                : ts.Value.ToString(format);
        }
    }
}
