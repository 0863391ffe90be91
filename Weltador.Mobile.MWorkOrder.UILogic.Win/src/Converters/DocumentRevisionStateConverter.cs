/*
 * Maps a DocState value to a new solid brush, so each document revision state shows in its own
 * colour. The binding must be one-way, because ConvertBack throws.
 */
using System;
using Windows.UI;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Converters
{
    public class DocumentRevisionStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // A value that is not a DocState, including null, falls back to Unknown, which is
            // drawn opaque white like Created.
            var state = value is DocState ? (DocState)value : DocState.Unknown;
            // A fresh brush is made on every call, so bound elements never share one brush
            // instance.
            var solidBrush = new SolidColorBrush();

            switch (state)
            {
                case DocState.Checkin:
                    solidBrush.Color = Color.FromArgb(255, 0, 128, 132);
                    return solidBrush;

                case DocState.Checkout:
                    solidBrush.Color = Color.FromArgb(255, 0, 192, 132);
                    return solidBrush;

                case DocState.Created:
                    solidBrush.Color = Color.FromArgb(255, 255, 255, 255);
                    return solidBrush;

                case DocState.Modified:
                    solidBrush.Color = Color.FromArgb(255, 194, 0, 105);
                    return solidBrush;

                case DocState.Unknown:
                    solidBrush.Color = Color.FromArgb(255, 255, 255, 255);
                    return solidBrush;

                // Enum values outside the listed cases are also drawn opaque white.
                default:
                    solidBrush.Color = Color.FromArgb(255, 255, 255, 255);
                    return solidBrush;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
