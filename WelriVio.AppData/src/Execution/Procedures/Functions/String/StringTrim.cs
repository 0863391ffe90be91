/*
 * Removes leading and trailing white space from the first argument; a null argument gives null.
 */
namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringTrim : StringFunction
	{
		public const string FunctionName = "Trim";

		public StringTrim() : base(FunctionName, 1, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			return stringToModify.Trim();
		}
	}
}
