/*
 * Lowercases the first argument by invariant culture rules, so the result does not depend on the
 * current culture. A null argument gives null.
 */
namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringToLower : StringFunction
	{
		public const string FunctionName = "ToLower";

		public StringToLower() : base(FunctionName, 1, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			return stringToModify.ToLowerInvariant();
		}
	}
}
