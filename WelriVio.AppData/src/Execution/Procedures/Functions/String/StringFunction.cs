/*
 * Base for functions in the "String" namespace. OnExecute is sealed: it resolves the first
 * argument to a string and passes it to OnExecuteStringFunction, so subclasses never receive a
 * null input. The class also provides helpers that turn a LIKE-style pattern, or a string of flag
 * letters, into regex settings.
 */
using System;
using System.Text.RegularExpressions;

namespace WelriVio.AppData.Execution.Procedures.Functions.String
{
	internal abstract class StringFunction : FwFunction
	{
		public const string FunctionNamespace = "String";

		/// <summary>
		/// When true, a null first argument returns null before any string conversion is tried.
		/// </summary>
		private bool _returnWhenNull;

		public StringFunction(string name, int argCount, bool returnWhenNull) : base(FunctionNamespace, name, argCount)
		{
			_returnWhenNull = returnWhenNull;
		}

		protected sealed override object OnExecute(ProcedureContext context, FuncParam[] parameters)
		{
			var val = parameters[0].GetValue();
			if (_returnWhenNull && val == null) return null;
			string str = parameters[0].GetString();
			// Whatever the flag, a null string form also ends the call with null.
			if (str == null) return null;

			return OnExecuteStringFunction(context, parameters, str);
		}

		protected abstract object OnExecuteStringFunction(ProcedureContext context, FuncParam[] parameters, string stringToModify);

		protected static Regex LikeToRegex(string pattern, RegexOptions regexOptions)
		{
			// '_' becomes any single character and '%' becomes any run of characters, so "a%c"
			// turns into "a.*c". The 10-second timeout makes a slow match throw
			// RegexMatchTimeoutException instead of running on.
			return new Regex(pattern.Replace('_', '.').Replace("%", ".*"), regexOptions, TimeSpan.FromSeconds(10));
		}

		protected static RegexOptions StringToRegexOptions(string stringRegexFlag)
		{
			if (string.IsNullOrEmpty(stringRegexFlag)) { return RegexOptions.None; }

			RegexOptions regexOptions = RegexOptions.None;

			// Letters are read without regard to case and their options are combined, so "ix"
			// gives IgnoreCase plus IgnorePatternWhitespace. Unknown letters are ignored.
			foreach (char c in stringRegexFlag)
			{
				switch (c)
				{
					case 'i':
					case 'I':
						regexOptions = regexOptions | RegexOptions.IgnoreCase;
						break;
					case 'm':
					case 'M':
						regexOptions = regexOptions | RegexOptions.Multiline;
						break;
					case 's':
					case 'S':
						regexOptions = regexOptions | RegexOptions.Singleline;
						break;
					case 'n':
					case 'N':
						regexOptions = regexOptions | RegexOptions.ExplicitCapture | RegexOptions.Singleline;
						break;
					case 'x':
					case 'X':
						regexOptions = regexOptions | RegexOptions.IgnorePatternWhitespace;
						break;
				}
			}
			return regexOptions;
		}
	}
}
