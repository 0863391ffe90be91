/*
 * Runs the same test as the two-argument RegexLike, with flag letters taken from the third
 * argument. For example, "ABC" against "b" with flags "i" is true.
 */
using System;
using System.Text.RegularExpressions;

namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal class StringRegexLike3 : StringFunction
	{
		public const string FunctionName = "RegexLike";

		public StringRegexLike3() : base(FunctionName, 3, false) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			var regexPattern = parameters[1].GetString();

			// The flags are parsed only once a pattern is present; without one the result is
			// false.
			if (!string.IsNullOrEmpty(regexPattern))
			{
				var regexOptions = StringFunction.StringToRegexOptions(parameters[2].GetString());
				return Regex.IsMatch(stringToModify, regexPattern, regexOptions, TimeSpan.FromSeconds(10));
			}

			return false;
		}
	}
}
