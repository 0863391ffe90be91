/*
 * Translates a CommandSymbol value into the matching XAML Symbol for icon display; unlisted enum
 * members fall back to Symbol.Link.
 */
using System;
using WelriVio.UI.Fields;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace WelriVio.UI.Converters
{
	public class CommandSymbolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, string language)
		{
			// The nullable 'as' cast yields null for any value that is not a boxed CommandSymbol,
			// and such values are returned unchanged.
			var cs = value as CommandSymbol?;
			if (cs != null)
			{
				switch (cs.Value)
				{
					case CommandSymbol.Find:
						return Symbol.Find;
					case CommandSymbol.Map:
						return Symbol.Map;
					case CommandSymbol.Url:
						return Symbol.Globe;
					case CommandSymbol.Email:
						return Symbol.Mail;
					case CommandSymbol.Phone:
						return Symbol.Phone;
					case CommandSymbol.Chevron:
						return Symbol.Forward;
					default:
						return Symbol.Link;
				}
			}
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, string language)
		{
			throw new NotSupportedException();
		}
	}
}
