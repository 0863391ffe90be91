/*
 * Same flow as the integer box but over the Int64 range, with the on-screen keyboard set to number
 * input.
 */
using System.Globalization;
using Windows.UI.Xaml.Input;

namespace WelriVio.UI.Controls
{
	public class LongControl: EntryTextBox
	{
		public LongControl()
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
			// "3000000000" parses here, but "10000000000000000000" exceeds long.MaxValue, fails,
			// and CleanInput restores FormatValueForInput's text.
			if (string.IsNullOrEmpty(input) || input == CultureInfo.CurrentCulture.NumberFormat.NegativeSign)
			{
				output = null;
				return true;
			}
			else if (long.TryParse(input, out long value))
			{
				output = value;
				return true;
			}
			output = null;
			return false;
		}
	}
}
