/*
 * Registers Convert.ToBoolean with one argument.
 */
using WelriVio.Metadata.Cpi;
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions.Convert
{
    internal sealed class ConvertToBoolean : FwFunction
    {
        public const string FunctionNamespace = "Convert";
        public const string FunctionName = "ToBoolean";

        public ConvertToBoolean()
            : base(FunctionNamespace, FunctionName, 1)
        {
        }

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            // Converts its single argument with FuncParam.GetBoolean and returns that value
            // unchanged, including whatever GetBoolean gives for missing or unconvertible input.
            return parameters[0].GetBoolean();
        }
    }
}
