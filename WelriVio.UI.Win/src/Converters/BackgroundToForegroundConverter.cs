/*
 * Converts a background value, either a Color or a SolidColorBrush, into a contrasting foreground
 * colour through ToForegroundColor. It returns a SolidColorBrush when the binding target wants a
 * Brush, and the bare Color otherwise.
 */
using System;
using WelriVio.Utility;
using Windows.UI;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace WelriVio.UI.Converters
{
	public class BackgroundToForegroundConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, string language)
		{
			var bg = GetBackgroundColour(value);
			var c = bg.ToForegroundColor();

            if (targetType == typeof(Brush))
                return new SolidColorBrush(c);
            else
                return c;
        }

        private Color GetBackgroundColour(object value)
        {
            if (value is Color)
                return (Color)value;
			var brush = value as SolidColorBrush;
			if (brush != null)
				return brush.Color;
			// Any other value, including null or a non-solid brush, is treated as a white
			// background.
			return Colors.White;
		}

		public object ConvertBack(object value, Type targetType, object parameter, string language)
		{
			throw new NotSupportedException();
		}
	}
}
