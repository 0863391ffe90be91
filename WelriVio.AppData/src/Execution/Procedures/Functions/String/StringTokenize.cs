/*
 * Splits the first argument into a Varchar list, treating each character of the second argument as
 * a separator and dropping empty pieces. For example, "a,,b;c" with ",;" gives a, b and c.
 */
using WelriVio.Metadata.Cpi;
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal sealed class StringTokenize : StringFunction
	{
		public const string FunctionName = "Tokenize";

		public StringTokenize() : base(FunctionName, 2, false) { }

		protected override object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify)
		{
			string delimiter = parameters[1].GetString();

			var returnValue = new MarbleList(new CpiTypeInfo() { DataType = CpiDataType.Varchar, IsCollection = true });

			// An empty input or an empty delimiter yields an empty list rather than null.
			if (string.IsNullOrEmpty(stringToModify) || string.IsNullOrEmpty(delimiter))
				return returnValue;

			if(stringToModify.IndexOfAny(delimiter.ToCharArray()) >= 0)
			{
				string[] splitString = stringToModify.Split(delimiter.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

				foreach (var s in splitString)
				{
					returnValue.TryConvertAndAdd(s);
				}
			}
			else
			{
				// When no separator occurs in the string, the whole string becomes the single
				// item.
				returnValue.TryConvertAndAdd(stringToModify);
			}

			return returnValue;
		}
	}
}
