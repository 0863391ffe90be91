/*
 * Registers Convert.ToNumber with one argument and returns the result of FuncParam.GetNumber, a
 * nullable double, as the function value.
 */
using WelriVio.Metadata.Cpi;
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions.Convert
{
    internal sealed class ConvertToNumber : FwFunction
    {
        public const string FunctionNamespace = "Convert";
        public const string FunctionName = "ToNumber";

        public ConvertToNumber()
            : base(FunctionNamespace, FunctionName, 1)
        {
        }

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            return parameters[0].GetNumber();
        }
    }
}
