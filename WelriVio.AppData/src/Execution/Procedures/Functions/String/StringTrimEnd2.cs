/*
 * Trims only the first character of the second argument from the end, so "axx" with "xy" gives
 * "a". An empty second argument gives null.
 */
namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringTrimEnd2 : StringFunction
	{
		public const string FunctionName = "TrimEnd";

		public StringTrimEnd2() : base(FunctionName, 2, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			string charsToTrim = parameters[1].GetString();
			if (string.IsNullOrEmpty(charsToTrim))
			{
				return null;
			}
			return stringToModify.TrimEnd(charsToTrim[0]);
		}
	}
}
