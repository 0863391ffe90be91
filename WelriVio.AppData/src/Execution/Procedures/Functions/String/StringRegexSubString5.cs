/*
 * Returns the text of one regex match, picked by its zero-based position among the matches found
 * from a start index, with the fifth argument's flag letters turned into RegexOptions by
 * StringToRegexOptions. An empty pattern, or a missing or out-of-range index, returns null.
 */
using System;
using System.Text.RegularExpressions;

namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	/// <summary>
	/// Same as the four-argument form, with a fifth argument of flag letters.
	/// </summary>
	internal sealed class StringRegexSubString5 : StringFunction
	{
		public const string FunctionName = "RegexSubString";

		public StringRegexSubString5() : base(FunctionName, 5, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			var matchPattern = parameters[1].GetString();
			if (string.IsNullOrEmpty(matchPattern))
			{
				return null;
			}

			var stringIndex = parameters[2].GetInteger();
			// A start equal to the length passes this check but finds no matches, so null is
			// returned.
			if (!stringIndex.HasValue || stringIndex.Value < 0L || stringIndex.Value > stringToModify.Length)
			{
				return null;
			}

			var groupIndex = parameters[3].GetInteger();
			if (!groupIndex.HasValue || groupIndex.Value < 0L)
			{
				return null;
			}

			var stringRegexOptions = parameters[4].GetString();
			var regexOptions = StringToRegexOptions(stringRegexOptions);

			// The ten-second timeout makes a runaway match throw RegexMatchTimeoutException
			// instead of running on.
			Regex regEx = new Regex(matchPattern, regexOptions, TimeSpan.FromSeconds(10));
			var matches = regEx.Matches(stringToModify, (int)stringIndex.Value);
			if (matches.Count > 0 && matches.Count > (int)groupIndex.Value)
			{
				return matches[(int)groupIndex.Value].Value;
			}

			return null;
		}
	}
}
