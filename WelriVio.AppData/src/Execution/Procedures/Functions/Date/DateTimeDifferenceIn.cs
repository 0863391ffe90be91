/*
 * Gives the signed span from the first timestamp to the second as a fractional number of days or
 * hours. Either timestamp being null gives null. For example, 06:00 to 18:00 on the same day gives
 * 0.5 days or 12 hours, and swapping the arguments gives -0.5 or -12.
 */
using WelriVio.Metadata.Cpi;
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions.Date
{
    internal sealed class DateTimeDifferenceInDays : DateTimeFunction
    {
        public const string FunctionName = "DifferenceInDays";

        public DateTimeDifferenceInDays()
            : base(FunctionName, 2)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            DateTime? start = parameters[0].GetTimestamp();
            DateTime? end = parameters[1].GetTimestamp();
            if (!start.HasValue || !end.HasValue) 
            {
                return null;
            }
            // The start is subtracted from the end, so an end before the start yields a negative
            // total.
            TimeSpan span = end.Value.Subtract(start.Value);
            return span.TotalDays;
        }
    }

    internal sealed class DateTimeDifferenceInHours : DateTimeFunction
    {
        public const string FunctionName = "DifferenceInHours";

        public DateTimeDifferenceInHours()
            : base(FunctionName, 2)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            DateTime? start = parameters[0].GetTimestamp();
            DateTime? end = parameters[1].GetTimestamp();
            if (!start.HasValue || !end.HasValue) 
            {
                return null;
            }
            TimeSpan span = end.Value.Subtract(start.Value);
            return span.TotalHours;
        }
    }
}
