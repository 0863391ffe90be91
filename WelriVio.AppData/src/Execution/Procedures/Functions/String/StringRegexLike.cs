/*
 * Returns whether the regex in the second argument matches somewhere in the first, with no options
 * and a 10-second timeout. An empty or null pattern gives false.
 */
using System;
using System.Text.RegularExpressions;

namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal class StringRegexLike : StringFunction
	{
		public const string FunctionName = "RegexLike";

		public StringRegexLike() : base(FunctionName, 2, false) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			var regexPattern = parameters[1].GetString();

			if (!string.IsNullOrEmpty(regexPattern))
			{
				return Regex.IsMatch(stringToModify, regexPattern, RegexOptions.None, TimeSpan.FromSeconds(10));
			}

			return false;
		}
	}
}
