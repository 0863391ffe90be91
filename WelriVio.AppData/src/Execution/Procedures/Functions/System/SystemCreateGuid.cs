/*
 * Returns a new GUID in the "N" format, which is 32 hexadecimal digits with no hyphens or braces,
 * with letters upper-cased.
 */
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions.System
{
    internal sealed class SystemCreateGuid : SystemFunction
    {
        public const string FunctionName = "CreateGuid";

        public SystemCreateGuid()
            : base(FunctionName, 0)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            return Guid.NewGuid().ToString("N").ToUpper();
        }
    }
}
