/*
 * Provides DateTime.Timestamp. With no arguments it gives the current local time cut to whole
 * seconds. With six integer parts it builds a DateTime, giving null when any part is missing.
 */
using WelriVio.Data;
using WelriVio.Metadata.Cpi;
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions.Date
{
    internal sealed class DateTimeTimestamp : DateTimeFunction
    {
        public const string FunctionName = "Timestamp";

        public DateTimeTimestamp()
            : base(FunctionName, 0)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            DateTime now = DateTime.Now;
            // Rebuilding from its parts drops the milliseconds and finer ticks while keeping the
            // Kind, so a time of 10:15:30.750 becomes 10:15:30.000.
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Kind);
        }
    }

    internal sealed class DateTimeTimestamp6 : DateTimeFunction
    {
        public DateTimeTimestamp6()
            : base(DateTimeTimestamp.FunctionName, 6)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            long? year = parameters[0].GetInteger();
            long? month = parameters[1].GetInteger();
            long? day = parameters[2].GetInteger();
            long? hour = parameters[3].GetInteger();
            long? minute = parameters[4].GetInteger();
            long? second = parameters[5].GetInteger();
            // All six parts must be present, and each is narrowed to int; the constructor throws
            // when they do not form a valid moment.
            return year.HasValue && month.HasValue && day.HasValue && hour.HasValue && minute.HasValue && second.HasValue
                ? new DateTime((int) year.Value, (int) month.Value, (int) day.Value, (int) hour.Value, (int) minute.Value, (int) second.Value)
                : (object) null;
        }
    }
}
