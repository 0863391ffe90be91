/*
 * Replaces every exact, case-sensitive occurrence of the second argument with the third. A null
 * third argument deletes the occurrences, so "a-b-c" with "-" gives "abc".
 */
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringReplace : StringFunction
	{
		public const string FunctionName = "Replace";

		public StringReplace() : base(FunctionName, 3, true) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			var otherValue = parameters[1].GetValue();
			if (otherValue == null)
			{
				return stringToModify;
			}

			string strFind = parameters[1].GetString();
			// string.Replace throws on an empty search string, so an empty or null search returns
			// the input unchanged.
			if (string.IsNullOrEmpty(strFind))
			{
				return stringToModify;
			}
			string strReplace = parameters[2].GetString() ?? string.Empty;

			return stringToModify.Replace(strFind, strReplace);
		}
	}
}
