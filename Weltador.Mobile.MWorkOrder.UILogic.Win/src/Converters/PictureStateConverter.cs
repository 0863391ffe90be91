/*
 * Maps a DocumentStatus to a solid brush colour for XAML bindings, with a new brush on each call.
 * Local and any status not listed are shown in opaque white.
 */
using System;
using Windows.UI;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Converters
{
    public class PictureStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // A null or non-DocumentStatus value becomes UNKNOWN. Unlike the transition converter,
            // that case has its own colour rather than the white default.
            var docType = value is DocumentStatus status ? status : DocumentStatus.UNKNOWN;
            var brush = new SolidColorBrush();
            switch (docType)
            {
                case DocumentStatus.Planned:
                    brush.Color = Color.FromArgb(255, 0, 128, 132);
                    return brush;
                // Anything that is not a DocumentStatus ends here, sharing REQUIRES_UPLOAD's
                // colour.
                case DocumentStatus.REQUIRES_UPLOAD:
                case DocumentStatus.UNKNOWN:
                    brush.Color = Color.FromArgb(255, 0, 192, 132);
                    return brush;
                case DocumentStatus.Local:
                    brush.Color = Color.FromArgb(255, 255, 255, 255);
                    return brush;
                case DocumentStatus.DOWNLOADING:
                    brush.Color = Color.FromArgb(255, 194, 0, 105);
                    return brush;
                // Statuses not listed look the same as Local.
                default:
                    brush.Color = Color.FromArgb(255, 255, 255, 255);
                    return brush;
            }
        }

        /// <summary>
        /// The binding must be one-way, because converting back throws NotImplementedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }

    }
}
