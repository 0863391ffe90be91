/*
 * Checks whether the current projection grants read access to the entity named by the argument,
 * using the first ClientSecurity row whose grant type is "ENTITY_READ".
 */
using WelriVio.AppData.Model;
using WelriVio.Utility;
using System.Linq;

namespace WelriVio.AppData.Execution.Procedures.Functions.Security
{
	internal sealed class SecurityIsEntityReadGranted : SecurityFunction
	{
		public const string FunctionName = "IsEntityReadGranted";

		public SecurityIsEntityReadGranted() : base(FunctionName, 1) { }

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
		{
			string projectionName = context.ProjectionName;
			string entityName = parameters[0].GetString();

			// A missing projection or entity name denies access.
			if (string.IsNullOrEmpty(projectionName) || string.IsNullOrEmpty(entityName))
			{
				return false;
			}

			ClientSecurity securityRule = context.DbDataContext.ClientSecurities.FirstOrDefault(x => x.Projection == projectionName && x.ObjectName == entityName && x.GrantType == "ENTITY_READ");
			// No rule means nothing restricts the entity, so access is allowed. This is the
			// opposite default from the document and media checks.
			if (securityRule == null)
			{
				return true;
			}

			return securityRule.Granted;
		}
	}
}
