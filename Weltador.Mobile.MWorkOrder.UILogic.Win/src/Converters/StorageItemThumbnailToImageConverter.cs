/*
 * Wraps a StorageItemThumbnail in a BitmapImage so it can be bound as an image source. Values that
 * are already BitmapImages pass straight through, and null yields null.
 */
using System;
using Windows.Storage.FileProperties;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Converters
{
    public class StorageItemThumbnailToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            BitmapImage thmb = null;

            // Returning an existing BitmapImage untouched lets the binding take either raw
            // thumbnails or ready images.
            if (value is BitmapImage)
                return value;

            if (value != null)
            {
                // Only a StorageItemThumbnail may be converted, and only to an ImageSource target.
                // Anything else throws ArgumentException.
                if (value.GetType() != typeof(StorageItemThumbnail))
                {
                    throw new ArgumentException("Expected a thumbnail");
                }
                if (targetType != typeof(ImageSource))
                {
                    throw new ArgumentException("What are you trying to convert to here?");
                }

                StorageItemThumbnail sitmb = (StorageItemThumbnail)value;

                //set the thumbnail as the source of a bitmap image
                thmb = new BitmapImage();
                // The thumbnail acts as the stream source for the new image.
                thmb.SetSource(sitmb);
            }
            return thmb;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }

    }
}
