/*
 * The four-argument RegexCount counts matches from a zero-based start index, using regex flags
 * that StringToRegexOptions parses from the fourth argument. For example, pattern "a" on "BANANA"
 * from 0 with flags "i" gives 3.
 */
using System;
using System.Text.RegularExpressions;

namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringRegexCount4 : StringFunction
	{
		public const string FunctionName = "RegexCount";

		public StringRegexCount4() : base(FunctionName, 4, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			var matchToCount = parameters[1].GetString();
			var stringIdex = parameters[2].GetInteger();
			var stringRegexOptions = parameters[3].GetString();

			// As in the three-argument form, a start past the end counts no matches.
			if (!string.IsNullOrEmpty(matchToCount) && stringIdex.HasValue && stringIdex.Value >= 0L)
			{
				if (stringIdex.Value > stringToModify.Length)
					return 0;
				var regexOptions = StringToRegexOptions(stringRegexOptions);
				Regex regEx = new Regex(matchToCount, regexOptions, TimeSpan.FromSeconds(10));
				var matches = regEx.Matches(stringToModify, (int)stringIdex.Value);
				return matches.Count;
			}
			// A null pattern, a null index or a negative index gives null. The three-argument form
			// returns 0 for a negative index instead.
			return null;
		}
	}
}
