/*
 * Returns the character count of the first argument as an int, or null when that argument is null.
 */
namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringLength : StringFunction
	{
		public const string FunctionName = "Length";

		public StringLength() : base(FunctionName, 1, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			return stringToModify.Length;
		}
	}
}
