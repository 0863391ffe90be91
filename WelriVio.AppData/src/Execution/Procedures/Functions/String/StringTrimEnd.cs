/*
 * Removes trailing white space. Passing an empty character array to TrimEnd trims white space,
 * just as calling it with no argument does.
 */
namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringTrimEnd : StringFunction
	{
		public const string FunctionName = "TrimEnd";

		public StringTrimEnd() : base(FunctionName, 1, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			char[] whiteSpace = new char[] { };
			return stringToModify.TrimEnd(whiteSpace);
		}
	}
}
