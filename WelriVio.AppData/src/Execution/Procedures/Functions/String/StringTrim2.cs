/*
 * Trims only the first character of the second argument from both ends, so "xxaxx" with "xy" gives
 * "a". An empty second argument gives null.
 */
namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringTrim2 : StringFunction
	{
		public const string FunctionName = "Trim";

		public StringTrim2() : base(FunctionName, 2, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			string charsToTrim = parameters[1].GetString();
			if (string.IsNullOrEmpty(charsToTrim))
			{
				return null;
			}
			return stringToModify.Trim(charsToTrim[0]);
		}
	}
}
