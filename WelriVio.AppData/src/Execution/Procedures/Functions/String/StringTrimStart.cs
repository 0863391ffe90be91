/*
 * Removes leading white space. Passing an empty character array to TrimStart trims white space,
 * just as calling it with no argument does.
 */
namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringTrimStart : StringFunction
	{
		public const string FunctionName = "TrimStart";

		public StringTrimStart() : base(FunctionName, 1, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			char[] whiteSpace = new char[] { };

			return stringToModify.TrimStart(whiteSpace);
		}
	}
}
