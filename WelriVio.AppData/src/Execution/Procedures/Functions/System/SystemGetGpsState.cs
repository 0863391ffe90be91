/*
 * Reports the location state as one of three strings by combining the device GPS setting with the
 * LOCATION_ENABLED app parameter.
 */
using System.Linq;
using WelriVio.AppData.Model;
using WelriVio.Utility;

namespace WelriVio.AppData.Execution.Procedures.Functions.System
{
    internal sealed class SystemGetGpsState : SystemFunction
    {
        public const string FunctionName = "GetGpsState";

        public SystemGetGpsState() : base(FunctionName, 0)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            var isGpsEnabledInDevice = PlatformServices.Provider.IsGpsEnabledInDevice();
            var locationEnabled = context.DbDataContext.AppParameters.FirstOrDefault(x => x.Parameter == "LOCATION_ENABLED");

            // With no LOCATION_ENABLED row or value, an empty string is returned whatever the
            // device setting is. Exactly "FALSE" (case-sensitive) gives DISABLED_APP, and any
            // other value defers to the device: ENABLED or DISABLED_DEVICE.
            if (locationEnabled?.Value != null)
            {
                if (locationEnabled.Value == "FALSE")
                    return "DISABLED_APP";
                return isGpsEnabledInDevice ? "ENABLED" : "DISABLED_DEVICE";
            }
            
            return string.Empty;
        }
    }
}
