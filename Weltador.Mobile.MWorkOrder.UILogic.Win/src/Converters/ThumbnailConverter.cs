/*
 * Turns an image stream from a binding into a BitmapImage that XAML can display.
 */
using System;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Converters
{
    public class ThumbnailConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            //will not be empty but would prefer to check rather than break app.
            if (value != null)
            {
                // The hard cast throws InvalidCastException for any non-null value that is not an
                // IRandomAccessStream.
                var stream = (IRandomAccessStream)value;

                var bmpImg = new BitmapImage();

                bmpImg.SetSource(stream);

                return bmpImg;
            }

            // For null, UnsetValue tells the binding to use its fallback value instead of an
            // image.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
