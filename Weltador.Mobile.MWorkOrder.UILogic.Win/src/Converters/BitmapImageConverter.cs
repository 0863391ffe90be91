/*
 * Turns a bound string or Uri into a BitmapImage for an image source, and throws for any other
 * value, including null.
 */
using System;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Converters
{
    public class BitmapImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Strings may be relative or absolute paths.
            if (value is string) return new BitmapImage(new Uri((string)value, UriKind.RelativeOrAbsolute));
            if (value is Uri) return new BitmapImage((Uri)value);
            throw new NotSupportedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
