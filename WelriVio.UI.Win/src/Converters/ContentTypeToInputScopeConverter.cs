/*
 * Builds an InputScope for a ContentType so that text entry is set up for email addresses,
 * telephone numbers or URLs. Every other content type, and any value that is not a ContentType,
 * yields null.
 */
using WelriVio.UI.Model;
using System;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;

namespace WelriVio.UI.Converters
{
	public class ContentTypeToInputScopeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, string language)
		{
			if (value is ContentType)
			{
				switch ((ContentType)value)
				{
					case ContentType.Email:
						{
							// A new InputScope is built on each call rather than shared between
							// controls.
							var result = new InputScope();
							result.Names.Add(new InputScopeName(InputScopeNameValue.EmailSmtpAddress));
							return result;
						}
					case ContentType.PhoneNumber:
						{
							var result = new InputScope();
							result.Names.Add(new InputScopeName(InputScopeNameValue.TelephoneNumber));
							return result;
						}
					case ContentType.Url:
						{
							var result = new InputScope();
							result.Names.Add(new InputScopeName(InputScopeNameValue.Url));
							return result;
						}

				}
			}

			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, string language)
		{
			throw new NotSupportedException();
		}
	}
}
