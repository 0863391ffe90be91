/*
 * Works like the two-argument RegexCount, but matching starts at the zero-based index given in the
 * third argument. For example, "a" in "banana" from index 2 gives 2.
 */
using System;
using System.Text.RegularExpressions;

namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringRegexCount3 : StringFunction
	{
		public const string FunctionName = "RegexCount";

		public StringRegexCount3() : base(FunctionName, 3, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			var matchToCount = parameters[1].GetString();
			var stringIdex = parameters[2].GetInteger();

			if (!string.IsNullOrEmpty(matchToCount))
			{
				// An index below 0 or past the end of the string gives 0 rather than throwing.
				if (stringIdex.HasValue && (stringIdex.Value < 0L || stringIdex.Value > stringToModify.Length))
				{
					return 0;
				}

				Regex regEx = new Regex(matchToCount, RegexOptions.None, TimeSpan.FromSeconds(10));

				if (stringIdex.HasValue)
				{
					var matches = regEx.Matches(stringToModify, (int)stringIdex.Value);
					return matches.Count;
				}
			}

			// A null index or an empty pattern gives null.
			return null;
		}
	}
}
