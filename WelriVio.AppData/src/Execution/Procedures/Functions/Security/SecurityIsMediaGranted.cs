/*
 * Looks up the client security rule for the fixed projection "MobileAttachments" and entity
 * "MediaLibrary", and reports whether that rule is granted.
 */
using WelriVio.AppData.Model;
using WelriVio.Utility;
using System.Linq;

namespace WelriVio.AppData.Execution.Procedures.Functions.Security
{
	internal sealed class SecurityIsMediaGranted : SecurityFunction
	{
		public const string FunctionName = "IsMediaGranted";

		public SecurityIsMediaGranted() : base(FunctionName, 0) { }

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
		{
			string mediaProjectionName = "MobileAttachments";
			string mediaEntityName = "MediaLibrary";
			ClientSecurity securityRule = context.DbDataContext.ClientSecurities.FirstOrDefault(x => x.Projection == mediaProjectionName && x.ObjectName == mediaEntityName);

			// With no matching rule the answer is false, so media is denied unless a rule grants
			// it.
			if (securityRule == null)
			{
				return false;
			}

			return securityRule.Granted;
		}
	}
}
