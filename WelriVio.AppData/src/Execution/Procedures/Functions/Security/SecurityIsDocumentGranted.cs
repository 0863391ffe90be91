/*
 * Looks up the client security rule for the fixed projection "MobileAttachments" and entity
 * "EdmFile", and reports whether that rule is granted.
 */
using WelriVio.AppData.Model;
using WelriVio.Utility;
using System.Linq;

namespace WelriVio.AppData.Execution.Procedures.Functions.Security
{
	internal sealed class SecurityIsDocumentGranted : SecurityFunction
	{
		public const string FunctionName = "IsDocumentGranted";

		public SecurityIsDocumentGranted() : base(FunctionName, 0) { }

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
		{
			string documentProjectionName = "MobileAttachments";
			string documentEntityName = "EdmFile";
			ClientSecurity securityRule = context.DbDataContext.ClientSecurities.FirstOrDefault(x => x.Projection == documentProjectionName && x.ObjectName == documentEntityName);

			// With no matching rule the answer is false, so documents are denied unless a rule
			// grants them. If several rows match, the first one decides.
			if (securityRule == null)
			{
				return false;
			}

			return securityRule.Granted;
		}
	}
}
