/*
 * Provides DateTime.Time in two forms. The one-argument form takes a timestamp's time through
 * ObjectConverter.ToTime, and a null timestamp gives null. The three-argument form builds hours,
 * minutes and seconds into a DateTime on the first day of year 1, giving null when any part is
 * missing.
 */
using System;
using WelriVio.Utility;

namespace WelriVio.AppData.Execution.Procedures.Functions.Date
{
    internal sealed class DateTimeTime1 : DateTimeFunction
    {
        public const string FunctionName = "Time";

        public DateTimeTime1()
            : base (FunctionName, 1)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            DateTime? ts = parameters[0].GetTimestamp();
            return ts.HasValue ? ObjectConverter.ToTime(ts.Value) : (object) null;
        }
    }

    internal sealed class DateTimeTime3 : DateTimeFunction
    {
        public DateTimeTime3()
            : base(DateTimeTime1.FunctionName, 3)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            long? hours = parameters[0].GetInteger();
            long? minutes = parameters[1].GetInteger();
            long? seconds = parameters[2].GetInteger();
            // The DateTime constructor throws on out-of-range parts, such as hour 24 or minute 60.
            return hours.HasValue && minutes.HasValue && seconds.HasValue
                ? new DateTime(1, 1, 1, (int) hours.Value, (int) minutes.Value, (int) seconds.Value)
                : (object) null;
        }
    }
}
