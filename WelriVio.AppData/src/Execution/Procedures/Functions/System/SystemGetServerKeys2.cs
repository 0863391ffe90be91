/*
 * Two-argument form of GetServerKeys. It uses the shared SetupData lookup and returns the full
 * ServerKeys string, or an empty string when no mapping exists.
 */
namespace WelriVio.AppData.Execution.Procedures.Functions.System
{
    internal sealed class SystemGetServerKeys2 : SystemFunction
    {
        public const string FunctionName = "GetServerKeys";

        public SystemGetServerKeys2() : base(FunctionName, 2)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            var row = SystemGetServerKeys1.SetupData(context, parameters);

            if (row != null)
            {
                return row.ServerKeys;
            }

            return string.Empty;
        }
    }
}
