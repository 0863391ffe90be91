/*
 * Maps only a boxed true to Visible and anything else, including null, to Collapsed; converting
 * back yields true only for Visible.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using System;

namespace WelriVio.UI.Converters
{
	public sealed class BooleanToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, string language)
		{
			return (value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed);
		}

		public object ConvertBack(object value, Type targetType, object parameter, string language)
		{
			return (value is Visibility && (Visibility)value == Visibility.Visible);
		}
	}
}
