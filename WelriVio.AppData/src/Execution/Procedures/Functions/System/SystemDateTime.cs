/*
 * Returns the device's current local time as a DateTime. It also logs a deprecation warning on
 * every call that points callers to DateTime.Timestamp.
 */
using System;
using WelriVio.Utility;

namespace WelriVio.AppData.Execution.Procedures.Functions.System
{
    internal sealed class SystemDateTime : SystemFunction
    {
        public const string FunctionName = "DateTime";
        private readonly ILogger _logger;

        public SystemDateTime(ILogger logger) : base(FunctionName, 0)
        {
            _logger = logger;
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            _logger.Warning("System.DateTime is deprecated use DateTime.Timestamp instead");
            
            return DateTime.Now;
        }
    }
}
