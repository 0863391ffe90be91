/*
 * Registers Convert.ToString with one argument. It passes the argument's raw value to
 * ObjectConverter.ToString, so formatting follows that converter rather than the parameter's own
 * getters.
 */
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions.Convert
{
    internal sealed class ConvertToString : FwFunction
    {
        public const string FunctionNamespace = "Convert";
        public const string FunctionName = "ToString";

        public ConvertToString()
            : base(FunctionNamespace, FunctionName, 1)
        {
        }

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            return ObjectConverter.ToString(parameters[0].GetValue());
        }
    }
}
