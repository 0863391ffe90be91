/*
 * Base class for the date functions. It places each one in the "DateTime" namespace with its own
 * name and argument count.
 */
using WelriVio.AppData.Model;
using WelriVio.Metadata.Cpi;
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions.Date
{
    internal abstract class DateTimeFunction : FwFunction
    {
        public const string FunctionNamespace = "DateTime";

        public DateTimeFunction(string name, int argCount)
            : base(DateTimeFunction.FunctionNamespace, name, argCount)
        {
        }
    }
}
