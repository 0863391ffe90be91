/*
 * Chooses an icon Symbol for a ContentType: globe for URLs, mail for email, phone for phone
 * numbers and Send for any other type. Values that are not a ContentType are returned unchanged.
 */
using WelriVio.UI.Model;
using System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace WelriVio.UI.Converters
{
	public class ContentTypeToSymbolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, string language)
		{
			if (value is ContentType)
			{
				switch ((ContentType)value)
				{
					case ContentType.Url:
						return Symbol.Globe;
					case ContentType.Email:
						return Symbol.Mail;
					case ContentType.PhoneNumber:
						return Symbol.Phone;
					default:
						return Symbol.Send;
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
