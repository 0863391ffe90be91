/*
 * Works like the three-argument RegexReplace, with flag letters taken from the fourth argument.
 * For example, "aXa" with pattern "x", replacement "-" and flags "i" gives "a-a".
 */
using System;
using System.Text.RegularExpressions;

namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringRegexReplace4 : StringFunction
	{
		public const string FunctionName = "RegexReplace";

		public StringRegexReplace4() : base(FunctionName, 4, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			var matchPattern = parameters[1].GetString();
			// An empty pattern returns the input before the replacement or the flags are read.
			if (string.IsNullOrEmpty(matchPattern))
			{
				return stringToModify;
			}

			var replacePattern = parameters[2].GetString();
			var parseOptions = parameters[3].GetString();
			var regexOptions = StringToRegexOptions(parseOptions);

			return Regex.Replace(stringToModify, matchPattern, replacePattern, regexOptions, TimeSpan.FromSeconds(10));
		}
	}
}
