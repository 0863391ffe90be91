/*
 * Maps an OperationTransition to a solid brush colour for XAML bindings. Each call builds a new
 * brush. Several transitions share a colour, and anything not listed gets opaque white.
 */
using System;
using Windows.UI;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Converters
{
    public class OperationTransitionToColourValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var brush = new SolidColorBrush();

            // A null or non-OperationTransition value becomes Other. Other has no case, so it
            // falls to the white default.
            var operationTransition = value is OperationTransition transition ? transition : OperationTransition.Other;
            switch (operationTransition)
            {
                // Resume, Complete and OnHold share one colour.
                case OperationTransition.Resume:
                case OperationTransition.Complete:
                case OperationTransition.OnHold:
                    brush.Color = Color.FromArgb(255, 168, 120, 174);
                    return brush;
                // Reserve and Start share one colour.
                case OperationTransition.Reserve:
                case OperationTransition.Start:
                    brush.Color = Color.FromArgb(255, 194, 0, 105);
                    return brush;
                case OperationTransition.Unreserve:
                    brush.Color = Color.FromArgb(255, 86, 28, 91);
                    return brush;
                // This covers Other and any value not listed above. For example, passing a string
                // yields opaque white.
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
