/*
 * Replaces every match of the second-argument regex in the first argument with the third argument,
 * which may use group references such as $1.
 */
using System;
using System.Text.RegularExpressions;

namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringRegexReplace : StringFunction
	{
		public const string FunctionName = "RegexReplace";

		public StringRegexReplace() : base(FunctionName, 3, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			var matchPattern = parameters[1].GetString();
			// An empty or null pattern returns the input unchanged.
			if (string.IsNullOrEmpty(matchPattern))
			{
				return stringToModify;
			}

			var replacePattern = parameters[2].GetString();

			return Regex.Replace(stringToModify, matchPattern, replacePattern, RegexOptions.None, TimeSpan.FromSeconds(10));
		}
	}
}
