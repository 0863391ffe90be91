/*
 * Counts the non-overlapping matches of the second-argument regex across the whole first argument;
 * for example, "a" in "banana" gives 3.
 */
using System;
using System.Text.RegularExpressions;

namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringRegexCount : StringFunction
	{
		public const string FunctionName = "RegexCount";

		public StringRegexCount() : base(FunctionName, 2, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			var matchToCount = parameters[1].GetString();
			if (!string.IsNullOrEmpty(matchToCount))
			{
				Regex regEx = new Regex(matchToCount, RegexOptions.None, TimeSpan.FromSeconds(10));
				var matches = regEx.Matches(stringToModify);
				return matches.Count;
			}
			// An empty or null pattern gives null, not zero.
			return null;
		}
	}
}
