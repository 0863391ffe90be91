/*
 * Returns the user name held by the injected online data handler. If the handler is null, the
 * null-conditional yields null instead of throwing.
 */
using WelriVio.AppData.Online;

namespace WelriVio.AppData.Execution.Procedures.Functions.System
{
    internal sealed class SystemGetUserName : SystemFunction
    {
        public const string FunctionName = "GetUserName";
        private readonly IOnlineDataHandler _onlineDataHandler;

        public SystemGetUserName(IOnlineDataHandler onlineDataHandler)
            : base(FunctionName, 0)
        {
            _onlineDataHandler = onlineDataHandler;
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            return _onlineDataHandler?.UserName;
        }
    }
}
