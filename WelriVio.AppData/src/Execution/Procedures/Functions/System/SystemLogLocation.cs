/*
 * Queues a location log call to run as a post-transaction action rather than logging at once. An
 * optional info string comes from the first argument.
 */
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions.System
{
    internal sealed class SystemLogLocation : SystemFunction
    {
        public const string FunctionName = "LogLocation";
        private readonly ILocationLogger _locationLogger;

        public SystemLogLocation(ILocationLogger locationLogger)
            : base(FunctionName, -1)
        {
            _locationLogger = locationLogger;
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        { 
            string info = null;
            if (parameters.Length >= 1)
            {
                info = parameters[0].GetString();
            }
            
            Action postTransactionAction = () => _locationLogger.LogLocation(info);
            context.AddPostTransactionAction(postTransactionAction);
            return null;
        }
    }
}
