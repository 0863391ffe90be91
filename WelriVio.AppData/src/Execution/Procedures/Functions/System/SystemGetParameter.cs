/*
 * Looks up an app parameter by the name given as the single argument and returns its stored string
 * value converted by its ValueType. An empty name, a missing row or a null value gives null.
 */
using System.Linq;
using WelriVio.AppData.Model;
using WelriVio.Utility;

namespace WelriVio.AppData.Execution.Procedures.Functions.System
{
    internal sealed class SystemGetParameter : SystemFunction
    {
        public const string FunctionName = "GetParameter";

        public SystemGetParameter()
            : base(FunctionName, 1)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            var name = parameters[0].GetString();
            
            if (string.IsNullOrEmpty(name))
                return null;

            var jsonParam = context.DbDataContext.AppParameters.FirstOrDefault(x => x.Parameter == name);
            if (jsonParam?.Value == null)
                return null;
            
            return ConvertParamValueToType(jsonParam.Value, jsonParam.ValueType);
        }

        /// <summary>
        /// BOOLEAN is true only for Y or TRUE in any letter case, so "yes" or "1" give false.
        /// NUMBER parses to a double and gives null when parsing fails. Any other type, including a
        /// null type, returns the raw string.
        /// </summary>
        private static object ConvertParamValueToType(string paramValue, string valueType)
        {
            switch (valueType)
            {
                case "BOOLEAN":
                    var booleanValue = paramValue.ToUpperInvariant();
                    return booleanValue == "Y" || booleanValue == "TRUE";
                case "NUMBER":
                    if (ObjectConverter.TryParse(paramValue, out double doubleValue))
                        return doubleValue;
                    return null;
                default: // String types
                    return paramValue;
            }
        }
    }
}
