/*
 * Provides the DateTime.Add* functions, each taking a timestamp and an amount. Two sealed
 * templates do the shared work. A null timestamp gives null, a null amount returns the timestamp
 * unchanged, and otherwise the subclass's Add applies the amount. Years, months and seconds take
 * whole numbers through DateTimeAddInteger. Days, hours and minutes take fractional numbers
 * through DateTimeAddNumber.
 */
using WelriVio.AppData.Model;
using WelriVio.Metadata.Cpi;
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions.Date
{
    /// <summary>
    /// Template for amounts read with GetInteger; OnExecute is sealed so each subclass only
    /// supplies Add.
    /// </summary>
    internal abstract class DateTimeAddInteger : DateTimeFunction
    {
        protected abstract object Add(DateTime ts, int value);

        public DateTimeAddInteger(string name)
            : base(name, 2)
        {
        }

        protected sealed override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            DateTime? ts = parameters[0].GetTimestamp();
            if (!ts.HasValue)
            {
                return null;
            }
            long? value = parameters[1].GetInteger();
            // The long amount is narrowed to int before Add, which is the type the DateTime year,
            // month and second methods take here.
            return value.HasValue ? Add(ts.Value, (int) value.Value) : ts;
        }
    }

    /// <summary>
    /// Template for amounts read with GetNumber, so fractions are kept; for example, AddDays with
    /// 1.5 moves the timestamp 36 hours forward.
    /// </summary>
    internal abstract class DateTimeAddNumber : DateTimeFunction
    {
        protected abstract object Add(DateTime ts, double value);

        public DateTimeAddNumber(string name)
            : base(name, 2)
        {
        }

        protected sealed override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            DateTime? ts = parameters[0].GetTimestamp();
            if (!ts.HasValue)
            {
                return null;
            }
            double? value = parameters[1].GetNumber();
            // A missing amount is treated as adding nothing, so the original timestamp comes back
            // rather than null.
            return value.HasValue ? Add(ts.Value, value.Value) : ts;
        }
    }

    internal sealed class DateTimeAddYears : DateTimeAddInteger
    {
        public const string FunctionName = "AddYears";

        public DateTimeAddYears()
            : base(FunctionName)
        {
        }

        /// <summary>
        /// DateTime.AddYears throws when the result falls outside DateTime's range.
        /// </summary>
        protected override object Add(DateTime ts, int value)
        {
            return ts.AddYears(value);
        }
    }

    internal sealed class DateTimeAddMonths : DateTimeAddInteger
    {
        public const string FunctionName = "AddMonths";

        public DateTimeAddMonths()
            : base(FunctionName)
        {
        }

        /// <summary>
        /// DateTime.AddMonths clamps the day to the target month's length, so the 31st plus one
        /// month into a 30-day month gives the 30th.
        /// </summary>
        protected override object Add(DateTime ts, int value)
        {
            return ts.AddMonths(value);
        }
    }

    internal sealed class DateTimeAddDays : DateTimeAddNumber
    {
        public const string FunctionName = "AddDays";

        public DateTimeAddDays()
            : base(FunctionName)
        {
        }

        /// <summary>
        /// The fractional part becomes hours, minutes and so on; a negative value moves the
        /// timestamp back.
        /// </summary>
        protected override object Add(DateTime ts, double value)
        {
            return ts.AddDays(value);
        }
    }

    internal sealed class DateTimeAddHours : DateTimeAddNumber
    {
        public const string FunctionName = "AddHours";

        public DateTimeAddHours()
            : base(FunctionName)
        {
        }

        protected override object Add(DateTime ts, double value)
        {
            return ts.AddHours(value);
        }
    }

    internal sealed class DateTimeAddMinutes : DateTimeAddNumber
    {
        public const string FunctionName = "AddMinutes";

        public DateTimeAddMinutes()
            : base(FunctionName)
        {
        }

        protected override object Add(DateTime ts, double value)
        {
            return ts.AddMinutes(value);
        }
    }

    /// <summary>
    /// Seconds use the integer template, so fractional seconds in the argument are not kept.
    /// </summary>
    internal sealed class DateTimeAddSeconds : DateTimeAddInteger
    {
        public const string FunctionName = "AddSeconds";

        public DateTimeAddSeconds()
            : base(FunctionName)
        {
        }

        protected override object Add(DateTime ts, int value)
        {
            return ts.AddSeconds(value);
        }
    }
}
