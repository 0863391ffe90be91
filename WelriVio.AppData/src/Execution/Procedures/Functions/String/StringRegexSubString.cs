/*
 * Returns the text of the first match of the second-argument regex in the first argument; for
 * example, "abc123" with "\d+" gives "123".
 */
using System;
using System.Text.RegularExpressions;

namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringRegexSubString : StringFunction
	{
		public const string FunctionName = "RegexSubString";

		public StringRegexSubString() : base(FunctionName, 2, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			var matchPattern = parameters[1].GetString();
			if (string.IsNullOrEmpty(matchPattern))
			{
				return null;
			}
			Match match = Regex.Match(stringToModify, matchPattern, RegexOptions.None, TimeSpan.FromSeconds(10));
			if (match.Success)
			{
				var value = match.Groups[0].Value;
				// A zero-length match is reported as null, the same as no match, so callers cannot
				// tell the two cases apart.
				if (value != string.Empty)
				{
					return value;
				}
				return null;
			}
			return null;
		}
	}
}
