/*
 * Number-entry box limited to Int32 values. Input is cleaned, checked with TryParseText, and
 * replaced by FormatValueForInput's text when it fails to parse.
 */
using System.Globalization;
using Windows.UI.Xaml.Input;

namespace WelriVio.UI.Controls
{
	public class IntegerControl: EntryTextBox
	{
		public IntegerControl()
		{
			var inputScope = new InputScope();

			inputScope.Names.Add(new InputScopeName(InputScopeNameValue.Number));

			this.InputScope = inputScope;
		}

		protected override string CleanInput(string input)
		{
			input = CleanIntegerInput(input);

			if (!TryParseText(input, out _))
			{
				input = FormatValueForInput();
			}
			return input;
		}

		protected override bool TryParseText(string input, out object output)
		{
			// An empty box or a lone negative sign counts as valid with a null value, so typing
			// "-" stays. "3000000000" overflows int and fails.
			if (string.IsNullOrEmpty(input) || input == CultureInfo.CurrentCulture.NumberFormat.NegativeSign)
			{
				output = null;
				return true;
			}
			else if (int.TryParse(input, out int value))
			{
				output = value;
				return true;
			}
			output = null;
			return false;
		}
	}
}
