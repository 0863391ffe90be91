/*
 * Registers Convert.ToInteger with one argument and returns the result of FuncParam.GetInteger, a
 * nullable long, as the function value.
 */
using WelriVio.Metadata.Cpi;
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions.Convert
{
    internal sealed class ConvertToInteger : FwFunction
    {
        public const string FunctionNamespace = "Convert";
        public const string FunctionName = "ToInteger";

        public ConvertToInteger()
            : base(FunctionNamespace, FunctionName, 1)
        {
        }

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            return parameters[0].GetInteger();
        }
    }
}
