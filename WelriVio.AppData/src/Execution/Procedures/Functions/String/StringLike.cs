/*
 * Runs a case-insensitive LIKE test of the first argument against the second, after LikeToRegex
 * converts the second into a regex.
 */
using System.Text.RegularExpressions;

namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringLike : StringFunction
	{
		public const string FunctionName = "Like";

		public StringLike() : base(FunctionName, 2, false) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			var otherValue = parameters[1].GetValue();

			if (otherValue is string otherStr)
			{
				return LikeToRegex(otherStr, RegexOptions.IgnoreCase).IsMatch(stringToModify);
			}

			// A second argument that is not a string gives false.
			return false;
		}
	}
}
