/*
 * Extracts the characters between a 1-based start and end, both inclusive; for example, "abcdef"
 * with 2 and 4 gives "bcd".
 */
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringSubStringLength : StringFunction
	{
		public const string FunctionName = "SubStringLength";

		public StringSubStringLength() : base(FunctionName, 3, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			int? startInd = (int?)parameters[1].GetInteger();
			int? endInd = (int?)parameters[2].GetInteger();

			// A missing or non-positive start, a missing end, or an end before the start returns
			// the input unchanged.
			if (startInd == null || startInd < 1 || endInd == null || endInd < startInd)
			{
				return stringToModify;
			}

			// An end past the string is cut back to its length, and a start past the string gives
			// an empty string.
			if(endInd > stringToModify.Length)
			{
				endInd = stringToModify.Length;
			}

			if (string.IsNullOrEmpty(stringToModify))
			{
				return null;
			}

			if (startInd.Value > stringToModify.Length)
			{
				return string.Empty;
			}

			return stringToModify.Substring(startInd.Value - 1, endInd.Value - startInd.Value + 1);
		}
	}
}
