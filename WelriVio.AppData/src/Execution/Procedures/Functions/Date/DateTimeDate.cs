/*
 * Provides DateTime.Date under three argument counts. With no arguments it gives today's local
 * date at midnight. With one timestamp it drops the time part, and a null timestamp gives null.
 * With year, month and day it builds a date, giving null when any part is missing.
 */
using WelriVio.Metadata.Cpi;
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions.Date
{
    internal sealed class DateTimeDate : DateTimeFunction
    {
        public const string FunctionName = "Date";

        public DateTimeDate()
            : base(FunctionName, 0)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            return DateTime.Now.Date;
        }
    }

    internal sealed class DateTimeDate1 : DateTimeFunction
    {
        public DateTimeDate1()
            : base(DateTimeDate.FunctionName, 1)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            DateTime? value = parameters[0].GetTimestamp();
            return !value.HasValue ? null : new DateTime?(value.Value.Date);
        }
    }

    internal sealed class DateTimeDate3 : DateTimeFunction
    {
        public DateTimeDate3()
            : base(DateTimeDate.FunctionName, 3)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            long? year = parameters[0].GetInteger();
            long? month = parameters[1].GetInteger();
            long? day = parameters[2].GetInteger();
            // Each long is narrowed to int, and the DateTime constructor throws when the parts do
            // not form a valid date, such as month 13.
            return year.HasValue && month.HasValue && day.HasValue
                ? new DateTime((int) year.Value, (int) month.Value, (int) day.Value)
                : (object) null;
        }
    }
}
