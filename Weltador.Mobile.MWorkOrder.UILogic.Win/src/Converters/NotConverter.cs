/*
 * Negates a bound bool for one-way bindings, and ConvertBack throws.
 */
using System;
using Windows.UI.Xaml.Data;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Converters
{
    public class NotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is bool) return !((bool)value);
            // Values that are not bool, including null, pass through unchanged instead of failing.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
