/*
 * Matches from a zero-based start index and returns the match whose position, counted from zero,
 * is given by the fourth argument. This selects a whole match, not a capture group. For example,
 * "a1b22c333" with "\d+", start 0 and position 1 gives "22".
 */
using System;
using System.Text.RegularExpressions;

namespace WelriVio.AppData.Execution.Procedures.Functions.String{
	internal sealed class StringRegexSubString4 : StringFunction
	{
		public const string FunctionName = "RegexSubString";

		public StringRegexSubString4() : base(FunctionName, 4, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			var matchPattern = parameters[1].GetString();
			if(string.IsNullOrEmpty(matchPattern))
			{
				return null;
			}

			var stringIndex = parameters[2].GetInteger();
			// A missing start index, or one outside 0 to the string length, gives null.
			if (!stringIndex.HasValue || stringIndex.Value < 0L || stringIndex.Value > stringToModify.Length)
			{
				return null;
			}

			var groupIndex = parameters[3].GetInteger();
			if (!groupIndex.HasValue || groupIndex.Value < 0L)
			{
				return null;
			}

			Regex regEx = new Regex(matchPattern, RegexOptions.None, TimeSpan.FromSeconds(10));
			var matches = regEx.Matches(stringToModify, (int)stringIndex.Value);
			// A position at or beyond the match count gives null.
			if (matches.Count > 0 && matches.Count > (int)groupIndex.Value)
			{
				return matches[(int)groupIndex.Value].Value;
			}

			return null;
		}
	}
}
